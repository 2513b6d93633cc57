/*
 * Common base for parsed charging events: it holds the header fields every event carries, under
 * Chinese JSON labels, and each subclass must turn a raw ChargeEvent into its own readable form.
 */
using TorsaLin.Entities.ProtocolEntity;
using Newtonsoft.Json;
using System;

namespace TorsaLin.Entities.DataEntity.CAN2ChargeEntitys
{
    /// <summary>
    /// 充电过程事件数据计算公用类
    /// </summary>
    public abstract class BaseChargeEventConv
    {
        [JsonProperty(PropertyName = "事件类型")]
        public byte EventType { get; set; }
        [JsonProperty(PropertyName = "协议类型")]
        public byte ProtocolType { get; set; }
        [JsonProperty(PropertyName = "传输协议版本")]
        public ushort ProtocolVer { get; set; }
        [JsonProperty(PropertyName = "数据上报时间")]
        public DateTime ReportTime { get; set; }
        public abstract BaseChargeEventConv Convert(ChargeEvent obj);
    }
}
