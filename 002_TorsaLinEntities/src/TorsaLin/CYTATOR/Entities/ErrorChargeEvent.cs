/*
 * Carry the readings of an error event, EventType 0x0F, on top of the ChargeEvent header. These
 * are the BMS and charger error status words, a variable-length battery fault block, a BMS fault
 * code and a charger fault status. All values are stored exactly as assigned, and nothing here
 * decodes the status words.
 */
using System;
using TorsaLin.Entities.ProtocolEntity;
using Newtonsoft.Json;

namespace TorsaLin.CYTATOR.Entities
{
    public class ErrorChargeEvent : ChargeEvent
    {
        public ErrorChargeEvent()
        {
            EventType = 0x0F;
        }

        private UInt32 _bmsErrorStatus;

        /// <summary>
        /// BMS错误状态
        /// </summary>
        /// <value>BMS错误状态</value>
        [JsonProperty(PropertyName = "BMS错误状态")]
        public UInt32 BMSErrorStatus
        {
            get => _bmsErrorStatus;
            set => _bmsErrorStatus = value;
        }

        private UInt32 _chargerErrorStatus;

        /// <summary>
        /// 充电机错误状态
        /// </summary>
        /// <value>充电机错误状态</value>
        [JsonProperty(PropertyName = "充电机错误状态")]
        public UInt32 ChargerErrorStatus
        {
            get => _chargerErrorStatus;
            set => _chargerErrorStatus = value;
        }

        /// <summary>
        /// The only variable-length field. It is null until assigned, and its length is neither
        /// fixed nor checked here.
        /// </summary>
        private Byte[] _batteryFaultStatus;

        /// <summary>
        /// 电池故障状态
        /// </summary>
        /// <value>电池故障状态.</value>
        [JsonProperty(PropertyName = "电池故障状态")]
        public Byte[] BatteryFaultStatus
        {
            get => _batteryFaultStatus;
            set => _batteryFaultStatus = value;
        }

        private UInt32 _bmsFaultCode;

        /// <summary>
        /// BMS故障代码
        /// </summary>
        /// <value>BMS故障代码</value>
        [JsonProperty(PropertyName = "BMS故障代码")]
        public UInt32 BMSFaultCode
        {
            get => _bmsFaultCode;
            set => _bmsFaultCode = value;
        }
        
        /// <summary>
        /// Its JSON key differs from the ChargerErrorStatus key only in 故障 versus 错误, so keep the
        /// two apart when reading serialized events.
        /// </summary>
        private UInt32 _chargerFailure;

        /// <summary>
        /// 充电机故障状态
        /// </summary>
        /// <value>The charger failure.</value>
        [JsonProperty(PropertyName = "充电机故障状态")]
        public UInt32 ChargerFailure
        {
            get => _chargerFailure;
            set => _chargerFailure = value;
        }

        public string Summary => "错误事件";
        public double Ver => 20151230;
    }
}
