/*
 * Turns a handshake-stage charge event from the protocol layer into a flat record whose public
 * properties serialize under Chinese JSON labels. Convert reads the source event, builds a fresh
 * instance and copies each field across. It scales the two rated battery values by 0.1 and also
 * copies the inherited protocol and timing members. The instance Convert is called on is left
 * untouched, so any instance, even a blank one, can act as the converter.
 */
using TorsaLin.CYTATOR.Entities;
using TorsaLin.Utilities;
using Newtonsoft.Json;

namespace TorsaLin.Entities.DataEntity.CAN2ChargeEntitys
{
    /// <summary>
    /// 握手阶段充电事件 实体转换
    /// </summary>
    public class HandShakeChargeEventConv : BaseChargeEventConv
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public HandShakeChargeEventConv()
            : base()
        {
            // This runs after the base constructor, so EventType is 1 for any new instance.
            // Convert later overwrites it with the source event's own EventType.
            this.EventType = 1;
        }
        private byte result;
        [JsonProperty(PropertyName = "辨识结果")]
        public byte Result
        {
            get { return result; }
            set { result = value; }
        }
        private byte chargeNumber;
        [JsonProperty(PropertyName = "充电机编号")]
        public byte ChargeNumber
        {
            get { return chargeNumber; }
            set { chargeNumber = value; }
        }
        private string zipCode;
        [JsonProperty(PropertyName = "充电机区域编号")]
        public string ZipCode
        {
            get { return zipCode; }
            set { zipCode = value; }
        }
        private string bmsConVer;
        [JsonProperty(PropertyName = "BMS通信协议版本号")]
        public string BMSConVer
        {
            get { return bmsConVer; }
            set { bmsConVer = value; }
        }
        private byte batteryType;
        [JsonProperty(PropertyName = "电池类型")]
        public byte BatteryType
        {
            get { return batteryType; }
            set { batteryType = value; }
        }
        private double batteryRatedCapacity;
        [JsonProperty(PropertyName = "电池额定容量")]
        public double BatteryRatedCapacity
        {
            get { return batteryRatedCapacity; }
            set { batteryRatedCapacity = value; }
        }
        private double batteryRatedPressure;
        [JsonProperty(PropertyName = "电池额定压")]
        public double BatteryRatedPressure
        {
            get { return batteryRatedPressure; }
            set { batteryRatedPressure = value; }
        }
        private string batteryManufacturers;
        [JsonProperty(PropertyName = "电池厂商名称")]
        public string BatteryManufacturers
        {
            get { return batteryManufacturers; }
            set { batteryManufacturers = value; }
        }
        private uint batteryPackNumber;
        [JsonProperty(PropertyName = "电池组序号")]
        public uint BatteryPackNumber
        {
            get { return batteryPackNumber; }
            set { batteryPackNumber = value; }
        }
        private System.DateTime batteryPackProductionDate;
        [JsonProperty(PropertyName = "电池组生产日期")]
        public System.DateTime BatteryPackProductionDate
        {
            get { return batteryPackProductionDate; }
            set { batteryPackProductionDate = value; }
        }
        private uint batteryPackChargeNumber;
        [JsonProperty(PropertyName = "电池组充次数")]
        public uint BatteryPackChargeNumber
        {
            get { return batteryPackChargeNumber; }
            set { batteryPackChargeNumber = value; }
        }
        private byte propertyMark;
        [JsonProperty(PropertyName = "电池组产权标识")]
        public byte PropertyMark
        {
            get { return propertyMark; }
            set { propertyMark = value; }
        }
        /// <summary>
        /// VIN has no JsonProperty attribute, so Newtonsoft.Json writes it under its property name
        /// VIN, while the other properties use their labels.
        /// </summary>
        private string vin;

        public string VIN
        {
            get { return vin; }
            set { vin = value; }
        }

        public override BaseChargeEventConv Convert(TorsaLin.Entities.ProtocolEntity.ChargeEvent obj)
        {
            // obj must be a HandShakeChargeEvent. The as cast yields null for any other event
            // type, and the first read of obj1.Result would then throw NullReferenceException.
            HandShakeChargeEvent obj1 = (object)obj as HandShakeChargeEvent;
            HandShakeChargeEventConv curEntity = new HandShakeChargeEventConv();
            curEntity.Result = obj1.Result;
            curEntity.ChargeNumber = obj1.ChargeNumber;
            curEntity.ZipCode = obj1.ZipCode;
            // BMSConVer is stored as text through ToString, so its JSON value is always a string.
            curEntity.BMSConVer = obj1.BMSConVer.ToString();
            curEntity.BatteryType = obj1.BatteryType;
            curEntity.BatteryRatedCapacity = NumTool.ToDouble6(obj1.BatteryRatedCapacity * 0.1d);
            curEntity.BatteryRatedPressure = NumTool.ToDouble6(obj1.BatteryRatedPressure * 0.1d);
            curEntity.BatteryManufacturers = obj1.BatteryManufacturers;
            curEntity.BatteryPackNumber = obj1.BatteryPackNumber;
            curEntity.BatteryPackProductionDate = obj1.BatteryPackProductionDate;
            curEntity.BatteryPackChargeNumber = obj1.BatteryPackChargeNumber;
            curEntity.PropertyMark = obj1.PropertyMark;
            curEntity.VIN = obj1.VIN;
            curEntity.ProtocolType = obj1.ProtocolType;
            curEntity.ProtocolVer = obj1.ProtocolVer;
            // Copying EventType replaces the 1 set by the constructor with whatever the source
            // event reports.
            curEntity.EventType = obj1.EventType;
            curEntity.ReportTime = obj1.ReportTime;
            return curEntity;
        }
    }
}
