/*
 * Settings query (0x0701) sent on to a terminal, with the setting request (0x0703) and its answer
 * (0x0704) built on it. The items travel in ProtocolUnitEntities; each constructor sets its
 * message sequence.
 */
using System;
using System.Runtime.Serialization;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys
{
    [DataContract(Name = "终端参数查询")]
    [Serializable]
    public class TerminalParameterQuery : BaseTcpProtocolEntity, ITerminalInteractive
    {
        public TerminalParameterQuery()
        {
            this.MSGSEQ = 0x701;
        }

        /// <summary>
        /// 终端编号
        /// </summary>
        [DataMember(Name = "终端编号")]
        public uint TerminalCode { get; set; }
    }

    [DataContract(Name = "终端参数设置")]
    [Serializable]
    public class TerminalParameterSetting : TerminalParameterQuery
    {
        public TerminalParameterSetting()
        {
            this.MSGSEQ = 0x703;
        }
    }

    [DataContract(Name = "终端参数设置回应")]
    [Serializable]
    public class TerminalParameterSettingRes : TerminalParameterQuery
    {
        public TerminalParameterSettingRes()
        {
            this.MSGSEQ = 0x704;
        }

        [DataMember(Name = "是否成功")]
        public bool IsSuccess { get; set; }
    }
}
