/*
 * Pass-through messages: raw bytes carried for a terminal, a vendor device or a sync point. Each
 * constructor sets its message sequence; PassthroughEntity is answered as 0x0708.
 */
using System;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys
{
    /// <summary>
    /// 透传终端 MSGSEQ=0x0707 (响应 0x0708)
    /// </summary>
    [Serializable]
    public class PassthroughEntity : BaseTcpProtocolEntity
    {
        public PassthroughEntity()
        {
            this.MSGSEQ = 0x0707;
        }

        public uint TerminalCode { get; set; }

        /// <summary>
        /// 透传内容
        /// </summary>
        public byte[] Context { get; set; }
    }

    /// <summary>
    /// 894数据数据透传 MSGSEQ=0xB894
    /// </summary>
    [Serializable]
    public class QBT894Transparent : BaseTcpProtocolEntity
    {
        public QBT894Transparent()
        {
            this.MSGSEQ = 0xB894;
        }

        public long TerminalFlag { get; set; }

        public byte[] Context { get; set; }
    }

    /// <summary>
    /// 894数据数据透传应答 MSGSEQ=0xC894
    /// </summary>
    [Serializable]
    public class QBT894TransparentRes : BaseTcpProtocolEntity
    {
        public QBT894TransparentRes()
        {
            this.MSGSEQ = 0xC894;
        }

        public long TerminalFlag { get; set; }

        public byte[] Context { get; set; }
    }

    /// <summary>
    /// 示例厂商数据数据透传 MSGSEQ=0xB895
    /// </summary>
    [Serializable]
    public class CytatorTransparentEntity : BaseTcpProtocolEntity
    {
        public CytatorTransparentEntity()
        {
            this.MSGSEQ = 0xB895;
        }

        public long TerminalFlag { get; set; }

        public byte[] Context { get; set; }
    }

    /// <summary>
    /// 数据同步数据透传 MSGSEQ=0xEEEE
    /// </summary>
    [Serializable]
    public class SyncPassthroughEntity : BaseTcpProtocolEntity
    {
        public SyncPassthroughEntity()
        {
            this.MSGSEQ = 0xEEEE;
        }

        public uint ToKen { get; set; }

        public byte[] Context { get; set; }
    }
}
