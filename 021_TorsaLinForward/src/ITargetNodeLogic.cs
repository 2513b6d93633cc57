using System;
using System.Collections.Generic;
using System.Net;

namespace TorsaLin.Forward
{
    /// <summary>
    /// 数据转发目标节点
    /// </summary>
    public interface ITargetNodeLogic
    {
        /// <summary>
        /// 目标标连接对象
        /// </summary>
        ITargetConnection TargetConn { get; set; }

        /// <summary>
        /// 初始化转发对象
        /// </summary>
        /// <param name="ep">终结点</param>
        void Init(IPEndPoint ep);

        /// <summary>
        /// 服务器终结点
        /// </summary>
        IPEndPoint TargetEp { get; }

        /// <summary>
        /// 协议解析 类型
        /// </summary>
        IForwardProtocolPlugin ParsePlugin { get; }

        /// <summary>
        /// 发送OTA数据
        /// </summary>
        /// <param name="data"></param>
        void SendOtaData(OTAForwardData data);

        Byte[] GetBytes(BaseForwardProtocol protocol);

        /// <summary>
        /// 携带参数 如果在webservice模式  则此项为有效 比如webservice地址
        /// </summary>
        Dictionary<String, Object> Parameter { get; set; }
    }
}
