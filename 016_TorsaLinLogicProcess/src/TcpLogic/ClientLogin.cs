using System;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Pool;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.TcpLogic
{
    /// <summary>
    /// 客户端登录
    /// </summary>
    class ClientLogin : ITcpLogic
    {
        private IBaseUdpProtocolEntityMethod udpProtocolEntityMethod;
        private IPluginRefrectionManager pluginRefrectionManager;

        #region ITcpLogic 成员
        /// <summary>
        /// MSGSEQ
        /// </summary>
        public ushort MSGSEQ
        {
            get { return 0x0101; }
        }

        /// <summary>
        /// 工作处理单元
        /// </summary>
        /// <param name="entity">协议队列实体</param>
        public void DoWork(WaitTcpProcessEntity entity)
        {
            AuthenticationEntity authEntity = entity.ProtocolEntity as AuthenticationEntity;
            if (authEntity == null)
                return;
            string ci = authEntity.UserFlag;// 连接套接字标识
            string userCode = authEntity.Key;// 鉴权编码
            throw new Exception("incom用户登录处理逻辑,需要实面");
        }

        /// <summary>
        /// 协议内容处理,UDP方法处理
        /// </summary>
        public IBaseUdpProtocolEntityMethod UdpProtocolEntityMethod
        {
            get { return udpProtocolEntityMethod; }
            set { udpProtocolEntityMethod = value; }
        }
        /// <summary>
        /// 命名空间解析器.
        /// </summary>
        public IPluginRefrectionManager PluginRefrectionManager
        {
            get { return pluginRefrectionManager; }
            set { pluginRefrectionManager = value; }
        }
        /// <summary>
        /// 版本
        /// </summary>
        public int Ver
        {
            get { return 0; }
        }

        private static string summary="客户端鉴权处理逻辑";
        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return summary; }
        }
        #endregion
    }
}
