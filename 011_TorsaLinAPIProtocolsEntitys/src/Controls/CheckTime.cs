/*
 * Message entity whose constructor fixes its inherited data item code and whose two properties
 * wrap private fields under data contract labels.
 */
using System;
using TorsaLin.Utilities.Protocol;
using System.Runtime.Serialization;

namespace TorsaLin.API.Protocols.Entitys.Controls
{
    [Serializable]
    [DataContract(Name = "终端校时")]
    public class CheckTime : ProtocolUnitEntity
    {
        /// <summary>
        /// Stays at DateTime's default minimum value until Date is assigned.
        /// </summary>
        private DateTime ck;
        /// <summary>
        /// Starts empty rather than null, so Remark serializes as an empty string until it is set.
        /// </summary>
        private string remark = string.Empty;

        public CheckTime()
        {
            DATA_ITEM = 0x08;
        }

        [DataMember(Name = "当前时间")]
        public DateTime Date
        {
            get { return ck; }
            set { ck = value; }
        }

        [DataMember(Name = "终端校时")]
        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }
    }
}
