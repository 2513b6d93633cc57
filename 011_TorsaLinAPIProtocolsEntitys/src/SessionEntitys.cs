/*
 * Connection messages between the API clients and the server: login, heartbeat, close and the
 * common answer. Each constructor sets its message sequence.
 */
using System;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys
{
    /// <summary>
    /// 登录 MSGSEQ=0x0101
    /// </summary>
    [Serializable]
    public class AuthenticationEntity : BaseTcpProtocolEntity
    {
        public AuthenticationEntity()
        {
            this.MSGSEQ = 0x0101;
        }

        /// <summary>
        /// 登录密钥
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 客户端类型
        /// </summary>
        public byte ClientType { get; set; }
    }

    /// <summary>
    /// 心跳包 MSGSEQ=0x0E0E
    /// </summary>
    [Serializable]
    public class HEARTBEAT : BaseTcpProtocolEntity
    {
        public HEARTBEAT()
        {
            this.MSGSEQ = 0x0E0E;
        }
    }

    /// <summary>
    /// 关闭连接 MSGSEQ=0x0F0F
    /// </summary>
    [Serializable]
    public class ClosedEntity : BaseTcpProtocolEntity
    {
        public ClosedEntity()
        {
            this.MSGSEQ = 0x0F0F;
        }

        public ushort Data { get; set; }
    }

    /// <summary>
    /// 通用应答 MSGSEQ=0x0000
    /// </summary>
    [Serializable]
    public class ResponsedEntity : BaseTcpProtocolEntity
    {
        public ResponsedEntity()
        {
            this.MSGSEQ = 0x0000;
        }

        /// <summary>
        /// 应答的消息流水号
        /// </summary>
        public ushort SrcSerial { get; set; }

        /// <summary>
        /// 应答的消息编号
        /// </summary>
        public ushort SrcMSGSEQ { get; set; }

        /// <summary>
        /// 0成功，其他为失败
        /// </summary>
        public byte Result { get; set; }

        /// <summary>
        /// 应答码，可扩展
        /// </summary>
        public ushort ResponseCode { get; set; }
    }
}
