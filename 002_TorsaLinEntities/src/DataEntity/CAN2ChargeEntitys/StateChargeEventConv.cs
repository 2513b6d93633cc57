/*
 * Maps a raw StateChargeEvent into a StateChargeEventConv that holds charging demand,
 * measurements, battery extremes and status flags in scaled units, with Newtonsoft.Json property
 * names given in Chinese through JsonProperty. Convert is the single entry point. It casts the
 * base ChargeEvent, multiplies voltage and current counts by 0.1 and the single-cell voltage by
 * 0.01, and subtracts 50 from both battery temperatures. The mode byte, SOC, time counters, group
 * and point numbers, status codes and protocol header fields are copied unchanged. Unlike the
 * completion event, no field here depends on ProtocolType.
 */
using Newtonsoft.Json;

namespace TorsaLin.Entities.DataEntity.CAN2ChargeEntitys
{
    // ProtoType = 03
    public class StateChargeEventConv : BaseChargeEventConv
    {
        /// <summary>
        /// Convert creates its result through this constructor plus an object initializer; a
        /// directly created instance starts with every numeric property at zero.
        /// </summary>
        public StateChargeEventConv()
        {
            // This is the default event code for a state event. Convert's initializer runs after
            // the constructor and overwrites it with whatever EventType the source event carries,
            // so a converted object mirrors its input rather than being fixed at 0x03.
            EventType = 0x03;
        }

        /// <summary>
        /// 电压需求
        /// </summary>
        [JsonProperty(PropertyName = "电压需求")]
        public double VoltageRequirement { get; set; }

        /// <summary>
        /// 电流需求
        /// </summary>
        [JsonProperty(PropertyName = "电流需求")]
        public double CurrentDemand { get; set; }

        /// <summary>
        /// 充电模式 0：恒压充电  1：恒流充电
        /// </summary>
        [JsonProperty(PropertyName = "充电模式")]
        public byte ChargingMode { get; set; }

        /// <summary>
        /// 充电电压测量值	得到的当前电池充电总电压
        /// </summary>
        [JsonProperty(PropertyName = "充电电压测量值")]
        public double ChargeVoltageMeasurement { get; set; }

        /// <summary>
        /// 充电电流测量值
        /// </summary>
        [JsonProperty(PropertyName = "充电电流测量值")]
        public double ChargeCurrentMeasurement { get; set; }

        /// <summary>
        /// 当前荷电状态SOC 当前荷电状态%（电池剩余电量）
        /// </summary>
        [JsonProperty(PropertyName = "当前荷电状态SOC")]
        public byte CurrentStateOfChargeSOC { get; set; }

        /// <summary>
        /// 预估计剩余充电时间
        /// </summary>
        [JsonProperty(PropertyName = "估计剩余充电时间")]
        public ushort EstimatedRemainingChargingTime { get; set; }

        /// <summary>
        /// 电压输出值 充电机输出的测量电池总电压
        /// </summary>
        [JsonProperty(PropertyName = "电压输出值")]
        public double VoltageOutputValue { get; set; }

        /// <summary>
        /// 电流输出值
        /// </summary>
        [JsonProperty(PropertyName = "电流输出值")]
        public double CurrentOutputValue { get; set; }

        /// <summary>
        /// 累计充电时间 本次充电累计充电时间
        /// </summary>
        [JsonProperty(PropertyName = "累计充电时间")]
        public ushort CumulativeChargeTime { get; set; }

        /// <summary>
        /// 最高单体电压
        /// </summary>
        [JsonProperty(PropertyName = "最高单体电压")]
        public double MaximumMonomerVoltage { get; set; }

        /// <summary>
        /// 最高单体电压所在组号
        /// </summary>
        [JsonProperty(PropertyName = "最高单体电压所在组号")]
        public byte TheHighestNumberOfSingleVoltage { get; set; }

        /// <summary>
        /// 最高单体电压所在编号
        /// </summary>
        [JsonProperty(PropertyName = "最高单体电压所在编号")]
        public byte MaxMonomerVoltageNumber { get; set; }

        /// <summary>
        /// 最高蓄电池温度
        /// </summary>
        [JsonProperty(PropertyName = "最高蓄电池温度")]
        public double MaximumBatteryTemperature { get; set; }

        /// <summary>
        /// 最高温度检测点编号
        /// </summary>
        [JsonProperty(PropertyName = "最高温度检测点编号")]
        public byte MaximumTemperatureTestPointNumber { get; set; }

        /// <summary>
        /// 最低蓄电池温度
        /// </summary>
        [JsonProperty(PropertyName = "最低蓄电池温度")]
        public double MinimumBatteryTemperature { get; set; }

        /// <summary>
        /// 最低蓄电池温度编号
        /// </summary>
        [JsonProperty(PropertyName = "最低蓄电池温度编号")]
        public byte MinimumBatteryTemperatureNumber { get; set; }

        /// <summary>
        /// 动力蓄电池电压过高-过低  00低 01 正常 10 过高 11 不可信状态
        /// </summary>
        [JsonProperty(PropertyName = "动力蓄电池电压过高_过低")]
        public byte TheBatteryVoltageIsTooHigh_TooLow { get; set; }

        /// <summary>
        /// 动力蓄电池SOC过高-过低 00低 01 正常 10 过高 11 不可信状态
        /// </summary>
        [JsonProperty(PropertyName = "动力蓄电池SOC过高_过低")]
        public byte SOCHigh_LowPowerBattery { get; set; }

        /// <summary>
        /// 动力蓄电池充电过流 00 正常  01 过高  10 不可信状态
        /// </summary>
        [JsonProperty(PropertyName = "动力蓄电池充电过流")]
        public byte PowerBatteryChargingOverCurrent { get; set; }

        /// <summary>
        /// 动力蓄电池温度过高  00 正常  01 过高  10 不可信状态
        /// </summary>
        [JsonProperty(PropertyName = "动力蓄电池温度过高")]
        public byte PowerBatteryTemperatureIsTooHigh { get; set; }

        /// <summary>
        /// 动力蓄电池绝缘状态  00正常  01异常  10不可信状态
        /// </summary>
        [JsonProperty(PropertyName = "动力蓄电池绝缘状态")]
        public byte PowerStorageBatteryInsulation { get; set; }

        /// <summary>
        /// 动力蓄电池输出连接器状态  00 连接  01  断开  10 不可信状态
        /// </summary>
        [JsonProperty(PropertyName = "动力蓄电池输出连接器状态")]
        public byte PowerBatteryOutputConnectorStatus { get; set; }

        /// <summary>
        /// 充电允许  0：禁止  1：允许  3：不可信状态
        /// </summary>
        [JsonProperty(PropertyName = "充电允许")]
        public byte ChargingPermit { get; set; }

        //“2.1  CAN帧到内部对象”上报车辆函数
        public override BaseChargeEventConv Convert(TorsaLin.Entities.ProtocolEntity.ChargeEvent obj)
        {

            // Requires obj to be a StateChargeEvent. For any other ChargeEvent subtype the as-cast
            // gives null, and the first property read in the initializer below then throws
            // NullReferenceException; the same happens when obj itself is null.
            var receive = obj as TorsaLin.CYTATOR.Entities.StateChargeEvent;
            var receiveObj = new StateChargeEventConv()
            {
                VoltageRequirement = (receive.VoltageRequirement * 0.1).ToDouble6(),
                CurrentDemand = (receive.CurrentDemand * 0.1).ToDouble6(),
                ChargingMode = receive.ChargingMode,
                ChargeVoltageMeasurement = (receive.ChargeVoltageMeasurement * 0.1).ToDouble6(),
                ChargeCurrentMeasurement = (receive.ChargeCurrentMeasurement * 0.1).ToDouble6(),
                CurrentStateOfChargeSOC = receive.CurrentStateOfChargeSOC,
                EstimatedRemainingChargingTime = receive.EstimatedRemainingChargingTime,
                VoltageOutputValue = (receive.VoltageOutputValue * 0.1).ToDouble6(),
                CurrentOutputValue = (receive.CurrentOutputValue * 0.1).ToDouble6(),
                CumulativeChargeTime = receive.CumulativeChargeTime,
                MaximumMonomerVoltage = (receive.MaximumMonomerVoltage * 0.01).ToDouble6(),
                TheHighestNumberOfSingleVoltage = receive.TheHighestNumberOfSingleVoltage,
                MaxMonomerVoltageNumber = receive.MaxMonomerVoltageNumber,
                MaximumBatteryTemperature = receive.MaximumBatteryTemperature - 50,
                MaximumTemperatureTestPointNumber = receive.MaximumTemperatureTestPointNumber,
                MinimumBatteryTemperature = receive.MinimumBatteryTemperature - 50,
                MinimumBatteryTemperatureNumber = receive.MinimumBatteryTemperatureNumber,
                TheBatteryVoltageIsTooHigh_TooLow = receive.TheBatteryVoltageIsTooHigh_TooLow,
                SOCHigh_LowPowerBattery = receive.SOCHigh_LowPowerBattery,
                PowerBatteryChargingOverCurrent = receive.PowerBatteryChargingOverCurrent,
                PowerBatteryTemperatureIsTooHigh = receive.PowerBatteryTemperatureIsTooHigh,
                PowerStorageBatteryInsulation = receive.PowerStorageBatteryInsulation,
                PowerBatteryOutputConnectorStatus = receive.PowerBatteryOutputConnectorStatus,
                ChargingPermit = receive.ChargingPermit,
                ProtocolType = receive.ProtocolType,
                ProtocolVer = receive.ProtocolVer,
                EventType = receive.EventType,
                ReportTime = receive.ReportTime
            };
            // The caller receives this as BaseChargeEventConv and has to cast it back to
            // StateChargeEventConv to reach the scaled properties.
            return receiveObj;
        }
    }
}
