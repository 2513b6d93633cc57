/*
 * Carry the readings of a charge-end event. These are why the BMS and the charger each stopped
 * (reason, fault and error codes), the SOC, cell-voltage and temperature extremes at the stop,
 * charge time, output energy and the charger number. It extends ChargeEvent for the common header
 * and fixes EventType to 0x04 in its constructor. Every field is a raw byte or ushort with no
 * scaling or unit conversion here, serialized under the Chinese keys in the attributes.
 */
using System;
using TorsaLin.Entities.ProtocolEntity;
using Newtonsoft.Json;

namespace TorsaLin.CYTATOR.Entities
{
    /// <summary>
    /// 充电结束事件。主要用于描述充电握手阶段及配置阶段发生的事件,用来供充电机及 BMS 用来终止充电过程。
    /// </summary>
    public class EndChargeEvent : ChargeEvent
    {
        public EndChargeEvent()
        {
            // The base constructor runs first and leaves EventType at 0, and this assignment then
            // marks the object as an end event. A caller can still overwrite it afterwards.
            EventType = 0x04;
        }

        /// <summary>
        /// Stop reasons come in triples, one per side: a byte reason, a ushort fault code and a
        /// byte error code. The BMS triple comes first, then the charger's.
        /// </summary>
        private Byte _bmsReasonsForSuspensionOfCharging;

        /// <summary>
        /// BMS 中止充电原因
        /// </summary>
        /// <value>BMS 中止充电原因</value>
        [JsonProperty(PropertyName = "BMS 中止充电原因")]
        public byte BMSReasonsForSuspensionOfCharging {
            // The JSON key has a space after BMS, exactly as written in the attribute, and a
            // reader matching keys must include it; the other two BMS keys do the same.
            get => _bmsReasonsForSuspensionOfCharging;
            set => _bmsReasonsForSuspensionOfCharging = value;
        }

        private UInt16 _bmsReasonsForTheFailureToSuspendTheCharging;

        /// <summary>
        /// BMS 中止充电故障原因
        /// </summary>
        /// <value>BMS 中止充电故障原因.</value>
        [JsonProperty(PropertyName = "BMS 中止充电故障原因")]
        public UInt16 BMSReasonsForTheFailureToSuspendTheCharging {
            get => _bmsReasonsForTheFailureToSuspendTheCharging;
            set => _bmsReasonsForTheFailureToSuspendTheCharging = value;
        }

        private Byte _reasonsForBMSAbortChargingError;

        /// <summary>
        /// BMS 中止充电错误原因
        /// </summary>
        /// <value>BMS中止充电错误原因.</value>
        [JsonProperty(PropertyName = "BMS 中止充电错误原因")]
        public byte ReasonsForBMSAbortChargingError {
            get => _reasonsForBMSAbortChargingError;
            set => _reasonsForBMSAbortChargingError = value;
        }

        private Byte _theReasonToStopChargingCharger;

        /// <summary>
        /// 充电机中止充电原因
        /// </summary>
        /// <value>充电机中止充电原因.</value>
        [JsonProperty(PropertyName = "充电机中止充电原因")]
        public byte TheReasonToStopChargingCharger {
            get => _theReasonToStopChargingCharger;
            set => _theReasonToStopChargingCharger = value;
        }

        private UInt16 _stopChargingChargerFailure;

        /// <summary>
        /// 充电机中止充电故障原因
        /// </summary>
        /// <value>充电机中止充电故障原因</value>
        [JsonProperty(PropertyName = "充电机中止充电故障原因")]
        public ushort StopChargingChargerFailure {
            get => _stopChargingChargerFailure;
            set => _stopChargingChargerFailure = value;
        }

        private Byte _chargerToStopChargingErrors;

        /// <summary>
        /// 充电机中止充电错误原因
        /// </summary>
        /// <value>充电机中止充电错误原因.</value>
        [JsonProperty(PropertyName = "充电机中止充电错误原因")]
        public byte ChargerToStopChargingErrors {
            get => _chargerToStopChargingErrors;
            set => _chargerToStopChargingErrors = value;
        }


        /// <summary>
        /// A Byte, so 0 to 255; no conversion to a percentage happens here.
        /// </summary>
        private Byte _abortSoc;

        /// <summary>
        /// 中止 SOC
        /// </summary>
        /// <value>中止 SOC.</value>
        [JsonProperty(PropertyName = "中止 SOC")]
        public byte AbortSOC {
            get => _abortSoc;
            set => _abortSoc = value;
        }

        /// <summary>
        /// Minimum and maximum cell voltages are raw ushort values from 0 to 65535, with no scaling
        /// applied in this class.
        /// </summary>
        private UInt16 _monomerMinimumVoltage;

        /// <summary>
        /// 单体最低电压
        /// </summary>
        /// <value>单体最低电压.</value>
        [JsonProperty(PropertyName = "单体最低电压")]
        public ushort MonomerMinimumVoltage
        {
            get => _monomerMinimumVoltage;
            set => _monomerMinimumVoltage = value;
        }

        private UInt16 _singleMaximumVoltage;

        /// <summary>
        /// 单体最高电压
        /// </summary>
        /// <value>单体最高电压.</value>
        [JsonProperty(PropertyName = "单体最高电压")]
        public ushort SingleMaximumVoltage {
            get => _singleMaximumVoltage;
            set => _singleMaximumVoltage = value;
        }

        /// <summary>
        /// Temperatures are unsigned bytes, and any offset or unit conversion is left to the
        /// consumer, who gets the stored byte unchanged.
        /// </summary>
        private Byte _minimumTemperature;

        /// <summary>
        /// 最低温度
        /// </summary>
        /// <value>The minimum temperature.</value>
        [JsonProperty(PropertyName = "最低温度")]
        public byte MinimumTemperature {
            get => _minimumTemperature;
            set => _minimumTemperature = value;
        }

        private Byte _maximumTemperature;

        /// <summary>
        /// 最高温度
        /// </summary>
        /// <value>The maximum temperature.</value>
        [JsonProperty(PropertyName = "最高温度")]
        public byte MaximumTemperature {
            get => _maximumTemperature;
            set => _maximumTemperature = value;
        }

        /// <summary>
        /// CumulativeChargeTime and OutputEnergy are ushort, so both cap at 65535 in whatever unit
        /// the sender uses.
        /// </summary>
        private UInt16 _cumulativeChargeTime;

        /// <summary>
        /// 累计充电时间
        /// </summary>
        /// <value>The cumulative charge time.</value>
        [JsonProperty(PropertyName = "累计充电时间")]
        public ushort CumulativeChargeTime {
            get => _cumulativeChargeTime;
            set => _cumulativeChargeTime = value;
        }

        private UInt16 _outputEnergy;

        /// <summary>
        /// 输出能量 
        /// </summary>
        /// <value>The output energy.</value>
        [JsonProperty(PropertyName = "输出能量")]
        public ushort OutputEnergy {
            get => _outputEnergy;
            set => _outputEnergy = value;
        }

        /// <summary>
        /// A byte, so at most 256 chargers, numbered 0 to 255, can be told apart.
        /// </summary>
        private Byte _chargerNumber;

        /// <summary>
        /// 充电机编号
        /// </summary>
        /// <value>The charger number.</value>
        [JsonProperty(PropertyName = "充电机编号")]
        public byte ChargerNumber {
            get => _chargerNumber;
            set => _chargerNumber = value;
        }

        /// <summary>
        /// Fixed descriptive text and number, the same for every instance, with no JsonProperty
        /// attribute.
        /// </summary>
        public string Summary => "充电结束事件";
        public double Ver => 20151230;
    }
}
