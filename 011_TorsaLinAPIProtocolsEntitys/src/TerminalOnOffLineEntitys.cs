/*
 * Terminal lists exchanged with the API clients and sync points: registration, on/off-line
 * notices and their answer, on-line status queries and the not-on-line answer. Each constructor
 * sets its message sequence; the off-line notice is a TerminalOnOffLine sent as 0xEAAC.
 */
using System;
using System.Collections.Generic;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys
{
    /// <summary>
    /// 终端注册 MSGSEQ=0x0801 (注销时 0x0805)
    /// </summary>
    [Serializable]
    public class TerminalRegistrationEntity : BaseTcpProtocolEntity
    {
        public TerminalRegistrationEntity()
        {
            this.MSGSEQ = 0x0801;
            this.Terminal = new List<uint>();
        }

        /// <summary>
        /// 终端编号列表
        /// </summary>
        public List<uint> Terminal { get; set; }
    }

    /// <summary>
    /// incom终端上线通知 MSGSEQ=0xEAAB (下线通知 0xEAAC)
    /// </summary>
    [Serializable]
    public class TerminalOnOffLine : BaseTcpProtocolEntity
    {
        public TerminalOnOffLine()
        {
            this.MSGSEQ = 0xEAAB;
            this.TerminalCodes = new List<uint>();
        }

        /// <summary>
        /// 终端编号列表
        /// </summary>
        public List<uint> TerminalCodes { get; set; }

        /// <summary>
        /// 上下线时间
        /// </summary>
        public DateTime DataTime { get; set; }
    }

    /// <summary>
    /// incom终端上下线通知回应 MSGSEQ=0xEAAD
    /// </summary>
    [Serializable]
    public class TerminalOnOffLineRes : BaseTcpProtocolEntity
    {
        public TerminalOnOffLineRes()
        {
            this.MSGSEQ = 0xEAAD;
            this.TerminalCodes = new List<uint>();
        }

        public List<uint> TerminalCodes { get; set; }

        public DateTime DataTime { get; set; }
    }

    /// <summary>
    /// 向incom获取终端在线状态 MSGSEQ=0xEAAF
    /// </summary>
    [Serializable]
    public class TerminalOnLineStatus : BaseTcpProtocolEntity
    {
        public TerminalOnLineStatus()
        {
            this.MSGSEQ = 0xEAAF;
            this.TerminalCodes = new List<uint>();
        }

        public List<uint> TerminalCodes { get; set; }
    }

    /// <summary>
    /// 向incom获取终端在线状态数据返回 MSGSEQ=0xEAB0
    /// </summary>
    [Serializable]
    public class TerminalOnLineStatusRes : BaseTcpProtocolEntity
    {
        public TerminalOnLineStatusRes()
        {
            this.MSGSEQ = 0xEAB0;
            this.TerminalCodes = new List<uint>();
        }

        public List<uint> TerminalCodes { get; set; }
    }

    /// <summary>
    /// 终端不在线返回 MSGSEQ=0xEEEF
    /// </summary>
    [Serializable]
    public class TerminalNotOnLine : BaseTcpProtocolEntity
    {
        public TerminalNotOnLine()
        {
            this.MSGSEQ = 0xEEEF;
        }

        public uint TerminalCode { get; set; }

        /// <summary>
        /// 未能送达终端的消息编号
        /// </summary>
        public ushort SrcMSGSEQ { get; set; }
    }
}
