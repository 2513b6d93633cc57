using TorsaLin.CYTATOR.Entities;
using Newtonsoft.Json;

namespace TorsaLin.Entities.DataEntity.CAN2ChargeEntitys
{
    /// <summary>
    /// 车辆中止充电事件解析后数据
    /// </summary>
    public class EndChargeEventConv : BaseChargeEventConv
    {
        public EndChargeEventConv()
        {
            // This marks the object as a stop event, but Convert overwrites it with the raw
            // event's own EventType.
            this.EventType = 0x04;
        }
        [JsonProperty(PropertyName = "BMS中止充电原因")]
        public byte BMSReasonsForSuspensionOfCharging { get; set; }
        [JsonProperty(PropertyName = "BMS中止充电故障原因")]
        public ushort BMSReasonsForTheFailureToSuspendTheCharging { get; set; }
        [JsonProperty(PropertyName = "BMS中止充电错误原因")]
        public byte ReasonsForBMSAbortChargingError { get; set; }
        [JsonProperty(PropertyName = "充电机中止充电原因")]
        public byte TheReasonToStopChargingCharger { get; set; }
        [JsonProperty(PropertyName = "充电机中止充电故障原因")]
        public ushort StopChargingChargerFailure { get; set; }
        [JsonProperty(PropertyName = "充电机中止充电错误原因")]
        public byte ChargerToStopChargingErrors { get; set; }
        [JsonProperty(PropertyName = "中止SOC")]
        public byte AbortSOC { get; set; }
        [JsonProperty(PropertyName = "单体最低电压")]
        public double MonomerMinimumVoltage { get; set; }
        [JsonProperty(PropertyName = "单体最高电压")]
        public double SingleMaximumVoltage { get; set; }
        [JsonProperty(PropertyName = "最低温度")]
        public int MinimumTemperature { get; set; }
        [JsonProperty(PropertyName = "最高温度")]
        public int MaximumTemperature { get; set; }
        [JsonProperty(PropertyName = "累计充电时间")]
        public ushort CumulativeChargeTime { get; set; }
        [JsonProperty(PropertyName = "输出能量")]
        public double OutputEnergy { get; set; }
        [JsonProperty(PropertyName = "充电机编号")]
        public byte ChargerNumber { get; set; }
        /// <summary>
        /// Builds and returns a new object without reading or changing this one, so any instance
        /// can be used to call it; the direct cast throws InvalidCastException if obj is not an
        /// EndChargeEvent.
        /// </summary>
        public override BaseChargeEventConv Convert(ProtocolEntity.ChargeEvent obj)
        {
            var data = (EndChargeEvent)obj;
            EndChargeEventConv eccEvent = new EndChargeEventConv();
            eccEvent.AbortSOC = data.AbortSOC;
            eccEvent.BMSReasonsForSuspensionOfCharging = data.BMSReasonsForSuspensionOfCharging;
            eccEvent.BMSReasonsForTheFailureToSuspendTheCharging = data.BMSReasonsForTheFailureToSuspendTheCharging;
            eccEvent.ChargerNumber = data.ChargerNumber;
            eccEvent.ChargerToStopChargingErrors = data.ChargerToStopChargingErrors;
            eccEvent.CumulativeChargeTime = data.CumulativeChargeTime;
            eccEvent.EventType = data.EventType;
            // Temperatures arrive with an offset of 50, so raw 75 gives 25 and raw 30 gives -20;
            // the int result keeps such negative values.
            eccEvent.MaximumTemperature = data.MaximumTemperature - 50;
            eccEvent.MinimumTemperature = data.MinimumTemperature - 50;
            // Voltage comes in steps of 0.01, so raw 365 gives 3.65; rounding to six decimals
            // strips floating-point noise the multiplication can leave in the last digits.
            eccEvent.MonomerMinimumVoltage = (data.MonomerMinimumVoltage * 0.01).ToDouble6();
            // Energy comes in steps of 0.1, so raw 1234 gives 123.4.
            eccEvent.OutputEnergy = (data.OutputEnergy * 0.1).ToDouble6();
            eccEvent.ProtocolType = data.ProtocolType;
            eccEvent.ProtocolVer = data.ProtocolVer;
            eccEvent.ReasonsForBMSAbortChargingError = data.ReasonsForBMSAbortChargingError;
            eccEvent.ReportTime = data.ReportTime;
            eccEvent.SingleMaximumVoltage = (data.SingleMaximumVoltage * 0.01).ToDouble6();
            eccEvent.StopChargingChargerFailure = data.StopChargingChargerFailure;
            eccEvent.TheReasonToStopChargingCharger = data.TheReasonToStopChargingCharger;
            return eccEvent;
        }
    }
}
