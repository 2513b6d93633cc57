/*
 * Provide the header fields shared by every charge event: event type, protocol type, protocol
 * version and report time. Subclasses extend it with their own readings and assign EventType after
 * this empty constructor runs, so EventType stays 0 only on a bare ChargeEvent.
 */
using System;
using Newtonsoft.Json;

namespace TorsaLin.Entities.ProtocolEntity
{
    /// <summary>
    /// 充电事件类型基类
    /// </summary>
    public class ChargeEvent
    {
        private Byte _eventType;

        /// <summary>
        /// 事件类型（见 9.2.2.2）
        /// </summary>
        /// <value>The event type.</value>
        [JsonProperty(PropertyName = "事件类型")]
        public Byte EventType {
            get => _eventType;
            set => _eventType = value;
        }

        private Byte _protocolType;

        /// <summary>
        /// 协议类型
        /// </summary>
        /// <value>The protocol type.</value>
        [JsonProperty(PropertyName = "协议类型")]
        public Byte ProtocolType {
            get => _protocolType;
            set => _protocolType = value;
        }

        private UInt16 _protocolVer;

        /// <summary>
        /// 传输协议版本
        /// </summary>
        /// <value>The protocol ver.</value>
        [JsonProperty(PropertyName = "传输协议版本")]
        public ushort ProtocolVer {
            get => _protocolVer;
            set => _protocolVer = value;
        }

        /// <summary>
        /// Non-nullable, so an unset ReportTime holds DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _reportTime;

        /// <summary>
        /// 数据上报时间
        /// </summary>
        /// <value>The report time.</value>
        [JsonProperty(PropertyName = "数据上报时间")]
        public DateTime ReportTime {
            get => _reportTime;
            set => _reportTime = value;
        }

        public ChargeEvent()
        {

        }
    }
}
