/*
 * 上海平台目标节点：Init 建立到目标平台的客户端连接（心跳为 0x06 报文），
 * 报文经插件中的转换器编码后在该连接上发送。
 */
using System;
using System.Collections.Generic;
using System.Net;
using TorsaLin.Forward.Connection;
using TorsaLin.Forward.Protocols.SH.Entities;

namespace TorsaLin.Forward.Protocols.SH
{
    /// <summary>
    /// 上海平台数据转发目标节点
    /// </summary>
    public class ShTargetNodeLogic : ITargetNodeLogic
    {
        /// <summary>
        /// Set by the constructor and overwritten by Init, so TargetEp reports the last end point
        /// given.
        /// </summary>
        private IPEndPoint targetEp;

        /// <summary>
        /// The constructor creates no connection. TargetConn stays null until Init or the setter
        /// provides one.
        /// </summary>
        public ShTargetNodeLogic(IPEndPoint ep)
        {
            targetEp = ep;
        }

        /// <summary>
        /// 目标标连接对象
        /// </summary>
        public ITargetConnection TargetConn { get; set; }

        /// <summary>
        /// 初始化转发对象
        /// </summary>
        /// <param name="ep">终结点</param>
        public void Init(IPEndPoint ep)
        {
            targetEp = ep;
            // The heartbeat is encoded anew through ParsePlugin each time the connection asks for
            // it, so the plugin must be set before the first heartbeat.
            TargetConn = new TargetConnection(TargetConnType.Single)
            {
                ConnModel = TargetConnModel.Client,
                TargetEndPoint = ep,
                GetHeartbeat = () => GetBytes(new Heartbeat())
            };
        }

        /// <summary>
        /// 服务器终结点
        /// </summary>
        public IPEndPoint TargetEp
        {
            get { return targetEp; }
        }

        /// <summary>
        /// 协议解析 类型
        /// </summary>
        public IForwardProtocolPlugin ParsePlugin { get; set; }

        /// <summary>
        /// 发送OTA数据
        /// </summary>
        public void SendOtaData(OTAForwardData data)
        {
            // Encodes with the parser for the message type and sends on the current TargetConn,
            // which may have been replaced since Init.
            TargetConn.Send(GetBytes(data.BaseForwardProtocol));
        }

        public Byte[] GetBytes(BaseForwardProtocol protocol)
        {
            // The parser is looked up by MessageType for every frame.
            return ParsePlugin.GetParse(protocol.MessageType).ConvertForward(protocol);
        }

        /// <summary>
        /// 携带参数
        /// </summary>
        public Dictionary<String, Object> Parameter { get; set; }
    }
}
