/*
 * Turns a raw charging-fault event into hex strings for JSON output. Each status or fault code is
 * turned into bytes with BitConverter and then passed through ToHex. The protocol and time header
 * fields are copied across unchanged.
 */
using TorsaLin.CYTATOR.Entities;
using TorsaLin.Utilities.Extension;
using Newtonsoft.Json;
using System;

namespace TorsaLin.Entities.DataEntity.CAN2ChargeEntitys
{
    /// <summary>
    /// 充电故障状态数据解析后数据
    /// </summary>
    public class ErrorChargeEventConv : BaseChargeEventConv
    {
        public ErrorChargeEventConv()
        {
            // Convert replaces this value with the raw event's own EventType.
            this.EventType = 0x0F;
        }
        [JsonProperty(PropertyName = "BMS错误状态")]
        public string BMSErrorStatus { get; set; }
        [JsonProperty(PropertyName = "充电机错误状态")]
        public string ChargerErrorStatus { get; set; }
        [JsonProperty(PropertyName = "电池故障状态")]
        public string BatteryFaultStatus { get; set; }
        [JsonProperty(PropertyName = "BMS故障代码")]
        public string BMSFaultCode { get; set; }
        [JsonProperty(PropertyName = "充电机故障状态")]
        public string ChargerFailure { get; set; }
        public override BaseChargeEventConv Convert(ProtocolEntity.ChargeEvent obj)
        {
            var objs = obj as ErrorChargeEvent;
            ErrorChargeEventConv eccEvent = new ErrorChargeEventConv();
            // BitConverter.GetBytes uses the machine's byte order, which is little-endian on
            // common hardware, so the low byte comes first; the number of bytes follows the width
            // of the source field.
            eccEvent.BMSErrorStatus = BitConverter.GetBytes(objs.BMSErrorStatus).ToHex();
            eccEvent.ChargerErrorStatus = BitConverter.GetBytes(objs.ChargerErrorStatus).ToHex();
            // This value goes to ToHex directly, without BitConverter.
            eccEvent.BatteryFaultStatus = objs.BatteryFaultStatus.ToHex();
            eccEvent.BMSFaultCode = BitConverter.GetBytes(objs.BMSFaultCode).ToHex();
            eccEvent.ChargerFailure = BitConverter.GetBytes(objs.ChargerFailure).ToHex();
            eccEvent.ProtocolType = objs.ProtocolType;
            eccEvent.ProtocolVer = objs.ProtocolVer;
            eccEvent.EventType = objs.EventType;
            eccEvent.ReportTime = objs.ReportTime;
            return eccEvent;
        }
    }
}
