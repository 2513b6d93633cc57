/*
 * Control command sent on to a terminal (0x0705) and its answer (0xE705); the control items travel
 * in ProtocolUnitEntities. Each constructor sets its message sequence.
 */
using System;
using System.Runtime.Serialization;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys
{
    [DataContract(Name = "终端控制")]
    [Serializable]
    public class TerminalControl : BaseTcpProtocolEntity, ITerminalInteractive
    {
        public TerminalControl()
        {
            this.MSGSEQ = 0x705;
        }

        [DataMember(Name = "终端编号")]
        public uint TerminalCode { get; set; }
    }

    [DataContract(Name = "终端控制回应")]
    [Serializable]
    public class TerminalControlRes : BaseTcpProtocolEntity
    {
        public TerminalControlRes()
        {
            this.MSGSEQ = 0xE705;
        }

        [DataMember(Name = "终端编号")]
        public uint TerminalCode { get; set; }
    }
}
