/*
 * Result of one control item in a control answer; it carries the DATA_ITEM of the item it answers.
 */
using System;
using System.Runtime.Serialization;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys.Controls
{
    [Serializable]
    [DataContract(Name = "控制结果")]
    public class ControlItemRes : ProtocolUnitEntity
    {
        /// <summary>
        /// 1成功 0失败
        /// </summary>
        [DataMember(Name = "是否成功")]
        public byte IsSuccess { get; set; }
    }
}
