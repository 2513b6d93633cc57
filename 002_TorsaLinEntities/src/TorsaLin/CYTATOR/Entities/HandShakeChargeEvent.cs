/*
 * Records one handshake-completed charging event as a ChargeEvent tagged with event type 0x01,
 * carrying charger, battery pack and vehicle fields. Each field sits behind a pass-through
 * property that stores and returns values unchanged, so a caller fills the record field by field
 * in any order. Most properties carry fixed Chinese JSON labels for Newtonsoft.Json. VIN, Summary
 * and Ver carry no label. Summary and Ver are read-only constants, identical for every instance.
 */
using TorsaLin.Entities.ProtocolEntity;
using Newtonsoft.Json;
using System;

namespace TorsaLin.CYTATOR.Entities
{
    public class HandShakeChargeEvent : ChargeEvent
    {

       
        /// <summary>
        /// 辨识结果
        /// </summary>
        private byte result;

        /// <summary>
        /// 充电桩编号
        /// </summary>
        private byte chargeNumber;

        /// <summary>
        /// 充电桩区域编号
        /// </summary>
        private string zipCode;

        /// <summary>
        /// BMS通信协议版本号
        /// </summary>
        private uint bmsConVer;

        /// <summary>
        /// 电池类型
        /// </summary>
        private byte batteryType;

        /// <summary>
        /// 电池额定容量
        /// </summary>
        private ushort batteryRatedCapacity;

        /// <summary>
        /// 电池额定电压
        /// </summary>
        private ushort batteryRatedPressure;

        /// <summary>
        /// 电池生产厂商名称
        /// </summary>
        private string batteryManufacturers;

        /// <summary>
        /// 电池组序号
        /// </summary>
        private uint batteryPackNumber;

        /// <summary>
        /// 电池组生产日期
        /// </summary>
        private DateTime batteryPackProductionDate;

        /// <summary>
        /// 电池组充次数
        /// </summary>
        private uint batteryPackChargeNumber;

        /// <summary>
        /// 电池组产权表示
        /// </summary>
        private byte propertyMark;

        /// <summary>
        /// 整车VIN
        /// </summary>
        private string vin;


        /// <summary>
        /// 辨识结果
        /// </summary>
        [JsonProperty(PropertyName = "辨识结果")]
        public byte Result
        {
            // Result and the other byte fields (charger number, battery type, property mark) hold
            // raw protocol codes in 0 to 255; nothing here maps them to meanings, and an unset one
            // reads as 0.
            get
            {
                return result;
            }
            set
            {
                result = value;
            }
        }

        /// <summary>
        /// 充电桩编号
        /// </summary>
        [JsonProperty(PropertyName = "充电机编号")]
        public byte ChargeNumber
        {
            get
            {
                return chargeNumber;
            }
            set
            {
                chargeNumber = value;
            }
        }

        /// <summary>
        /// 充电桩区域编号
        /// </summary>
        [JsonProperty(PropertyName = "充电机区域编号")]
        public string ZipCode
        {
            get
            {
                return zipCode;
            }
            // Strings are kept exactly as given, including null or empty, with no length or format
            // check, so an unset area code stays null.
            set
            {
                zipCode = value;
            }
        }

        /// <summary>
        /// BMS通信协议版本号
        /// </summary>
        [JsonProperty(PropertyName = "BMS通信协议版本号")]
        public uint BMSConVer
        {
            get
            {
                return bmsConVer;
            }
            // The version number is kept as a uint with no range check, so any packing of version
            // parts chosen by the caller survives unchanged.
            set
            {
                bmsConVer = value;
            }
        }

        /// <summary>
        /// 电池类型
        /// </summary>
        [JsonProperty(PropertyName = "电池类型")]
        public byte BatteryType
        {
            get
            {
                return batteryType;
            }
            set
            {
                batteryType = value;
            }
        }

        /// <summary>
        /// 电池额定容量
        /// </summary>
        [JsonProperty(PropertyName = "电池额定容量")]
        public ushort BatteryRatedCapacity
        {
            get
            {
                return batteryRatedCapacity;
            }
            // Rated capacity and rated voltage are ushort, 0 to 65535, and the setter applies no
            // scaling; an int such as 70000 needs an explicit cast, which unchecked wraps to 4464.
            set
            {
                batteryRatedCapacity = value;
            }
        }

        /// <summary>
        /// 电池额定电压
        /// </summary>
        [JsonProperty(PropertyName = "电池额定压")]
        public ushort BatteryRatedPressure
        {
            get
            {
                return batteryRatedPressure;
            }
            set
            {
                batteryRatedPressure = value;
            }
        }

        /// <summary>
        /// 电池生产厂商名称
        /// </summary>
        [JsonProperty(PropertyName = "电池厂商名称")]
        public string BatteryManufacturers
        {
            get
            {
                return batteryManufacturers;
            }
            set
            {
                batteryManufacturers = value;
            }
        }

        /// <summary>
        /// 电池组序号
        /// </summary>
        [JsonProperty(PropertyName = "电池组序号")]
        public uint BatteryPackNumber
        {
            get
            {
                return batteryPackNumber;
            }
            set
            {
                batteryPackNumber = value;
            }
        }

        /// <summary>
        /// 电池组生产日期
        /// </summary>
        [JsonProperty(PropertyName = "电池组生产日期")]
        public DateTime BatteryPackProductionDate
        {
            // If never assigned, this returns DateTime.MinValue, the field's default.
            get
            {
                return batteryPackProductionDate;
            }
            set
            {
                batteryPackProductionDate = value;
            }
        }

        /// <summary>
        /// 电池组充次数
        /// </summary>
        [JsonProperty(PropertyName = "电池组充次数")]
        public uint BatteryPackChargeNumber
        {
            get
            {
                return batteryPackChargeNumber;
            }
            // Stored without incrementing or comparing, so keeping the count current is up to
            // whoever fills the record.
            set
            {
                batteryPackChargeNumber = value;
            }
        }

        /// <summary>
        /// 电池组产权表示
        /// </summary>
        [JsonProperty(PropertyName = "电池组产权标识")]
        public byte PropertyMark
        {
            get
            {
                return propertyMark;
            }
            set
            {
                propertyMark = value;
            }
        }

        /// <summary>
        /// 整车VIN
        /// </summary>
        public string VIN
        {
            // This is the only data property declared here without a JsonProperty label.
            get
            {
                return vin;
            }
            set
            {
                vin = value;
            }
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public HandShakeChargeEvent()
        {
            // Tagging happens before any field is set and is the only setup done. All other fields
            // keep their defaults (0, null or DateTime.MinValue) until assigned.
            this.EventType = 0x01;
        }

        public string Summary
        {
            get
            {
                // Returns the same fixed text on every call, independent of the event's fields,
                // and has no setter.
                return "握手完成事件";
            }
        }

        public double Ver
        {
            get
            {
                // A constant with no setter; it never changes with any field of the event.
                return 20151229.0;
            }
        }
    }
}
