/*
 * Real-time data passed on to the API clients and sync points (0xEAAA): the terminal's state
 * values, position, diagnostics, pass-through and forwarded data, the last valid GPS position and
 * an optional expansion. RealExpand carries one BaseExpand, sent as JSON under its ExDatamsg;
 * RealtimeUpEntityParse finds the BaseExpand subclasses of this assembly to read it back.
 */
using System;
using Newtonsoft.Json;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys
{
    /// <summary>
    /// 用于内部通讯的实时数据互传实体 MSGSEQ=0xEAAA
    /// </summary>
    [Serializable]
    public class RealtimeUpEntity : BaseTcpProtocolEntity
    {
        public RealtimeUpEntity()
        {
            this.MSGSEQ = 0xEAAA;
        }

        /// <summary> 终端编号
        /// </summary>
        public uint TerminalCode { get; set; }
        /// <summary> X方向加速度
        /// </summary>
        public decimal AccelerometerX { get; set; }
        /// <summary> Y方向加速度
        /// </summary>
        public decimal AccelerometerY { get; set; }
        /// <summary> Z方向加速度
        /// </summary>
        public decimal AccelerometerZ { get; set; }
        /// <summary> 终端电路板温度
        /// </summary>
        public decimal Terminal_CIR_Temp { get; set; }
        /// <summary> GPS是否有效定位
        /// </summary>
        public int IsGPSPosition { get; set; }
        /// <summary> CAN总线上是否有数据
        /// </summary>
        public int IsCanHasData { get; set; }
        /// <summary> 主电源是否存在
        /// </summary>
        public int IsMainPowerExists { get; set; }
        /// <summary> 是否是超速
        /// </summary>
        public int IsSlopOver { get; set; }
        /// <summary> 是否是急加速
        /// </summary>
        public int IsHypervelocity { get; set; }
        /// <summary> 行车方向
        /// </summary>
        public int Destination { get; set; }
        /// <summary> 车辆锁车状态
        /// </summary>
        public int IsLock { get; set; }
        /// <summary> 车是否故障
        /// </summary>
        public int IsVehicleHasFault { get; set; }
        /// <summary> 车辆锁车设备状态
        /// </summary>
        public int LockCarEquipmentState { get; set; }
        /// <summary> 终端工作状态
        /// </summary>
        public int TerminalState { get; set; }
        /// <summary> 是否有缓存数据
        /// </summary>
        public int IsCache { get; set; }
        /// <summary> 是否是行车
        /// </summary>
        public int IsTravel { get; set; }
        /// <summary> 是否实时上传数据
        /// </summary>
        public int IsRealtimeCoordinate { get; set; }
        /// <summary> 是否处于休眠状态
        /// </summary>
        public int SleepMode { get; set; }
        /// <summary> 是否试驾
        /// </summary>
        public int IsTriedDrive { get; set; }
        /// <summary> 充电、放电判断
        /// </summary>
        public int ChargeDischarge { get; set; }
        /// <summary> SD卡故障
        /// </summary>
        public int SDCardError { get; set; }
        /// <summary> CAN故障
        /// </summary>
        public int CANError { get; set; }
        /// <summary> 自增编号
        /// </summary>
        public ulong AutoID { get; set; }
        /// <summary> 是否有动力数据
        /// </summary>
        public bool IsHasDynamic { get; set; }
        /// <summary> 故障码
        /// </summary>
        public string ErrorCode { get; set; }
        /// <summary> GPRS信号场强
        /// </summary>
        public int GPRSSignalStrength { get; set; }
        /// <summary> 终端自动复位次数
        /// </summary>
        public int ResetNumber { get; set; }
        /// <summary> 电压1
        /// </summary>
        public double Voltage1 { get; set; }
        /// <summary> 电压2
        /// </summary>
        public double Voltage2 { get; set; }
        /// <summary> 终端DBC文件MD5
        /// </summary>
        public string ClientDBCMD5Value { get; set; }
        /// <summary> 纬度
        /// </summary>
        public decimal Latitude { get; set; }
        /// <summary> 经度
        /// </summary>
        public decimal Longitude { get; set; }
        /// <summary> 海拔
        /// </summary>
        public decimal Altitude { get; set; }
        /// <summary> GPS车速
        /// </summary>
        public decimal GPSCarSpeed { get; set; }
        /// <summary> GPS方向
        /// </summary>
        public decimal GPSDirection { get; set; }
        /// <summary> GPS里程
        /// </summary>
        public decimal GPSMileage { get; set; }
        /// <summary> 开关量
        /// </summary>
        public int Switching { get; set; }
        /// <summary> 报警类型
        /// </summary>
        public int AlarmType { get; set; }
        /// <summary> 报警开始时间
        /// </summary>
        public DateTime AlarmBeginTime { get; set; }
        /// <summary> 状态参数
        /// </summary>
        public long StateParameters { get; set; }
        /// <summary> 数据时间
        /// </summary>
        public DateTime TravelTime { get; set; }
        /// <summary> 诊断结果
        /// </summary>
        public string DiagnosisResult { get; set; }
        /// <summary> DBC自定义变量个数
        /// </summary>
        public int DBCVariableNameCount { get; set; }
        /// <summary> 透传版本
        /// </summary>
        public byte PassthroughVersion { get; set; }
        /// <summary> 透传序号
        /// </summary>
        public byte PassthroughSeq { get; set; }
        /// <summary> 透传方式
        /// </summary>
        public byte PassthroughMode { get; set; }
        /// <summary> 透传内容
        /// </summary>
        public byte[] PassthroughContext { get; set; }
        /// <summary> DBC变量值, null 为无值
        /// </summary>
        public decimal?[] Data { get; set; }
        /// <summary> 状态原始字节
        /// </summary>
        public byte[] StatusData { get; set; }
        /// <summary> GPS原始字节
        /// </summary>
        public byte[] GPSData { get; set; }
        /// <summary> 动力电池数据
        /// </summary>
        public byte[] DynamicData { get; set; }
        /// <summary> 司机编号
        /// </summary>
        public string Driverid { get; set; }
        /// <summary> 基站编号
        /// </summary>
        public string BaseStationid { get; set; }
        /// <summary> 天线状态
        /// </summary>
        public byte AerialStatus { get; set; }
        /// <summary> 最后一次有效定位的纬度
        /// </summary>
        public double LatitudeGPSPosition { get; set; }
        /// <summary> 最后一次有效定位的经度
        /// </summary>
        public double LongitudeGPSPosition { get; set; }
        /// <summary> 最后一次有效定位的时间
        /// </summary>
        public DateTime TravelTimeGPSPosition { get; set; }
        /// <summary> 累计运行时间
        /// </summary>
        public ulong TotalRunningTime { get; set; }
        /// <summary> 扩展数据
        /// </summary>
        public RealExpand RealExpand { get; set; }

        /// <summary>
        /// 填写最后一次有效定位: 本次有效定位时取本次的经纬度和时间, 否则沿用上次的
        /// </summary>
        /// <param name="last">上次的实时数据, 可为null</param>
        /// <param name="current">本次的实时数据</param>
        public void FillLastGPSPosition(RealtimeUpEntity last, RealtimeUpEntity current)
        {
            if (current == null) return;
            if (current.IsGPSPosition == 1)
            {
                current.LatitudeGPSPosition = (double)current.Latitude;
                current.LongitudeGPSPosition = (double)current.Longitude;
                current.TravelTimeGPSPosition = current.TravelTime;
            }
            else if (last != null)
            {
                current.LatitudeGPSPosition = last.LatitudeGPSPosition;
                current.LongitudeGPSPosition = last.LongitudeGPSPosition;
                current.TravelTimeGPSPosition = last.TravelTimeGPSPosition;
            }
        }
    }

    /// <summary>
    /// 实时数据扩展, Exmsg 为0时没有扩展内容
    /// </summary>
    [Serializable]
    public class RealExpand
    {
        public long Exmsg { get; set; }

        public BaseExpand Expand { get; set; }
    }

    /// <summary>
    /// 扩展内容的基类, 以 ExDatamsg 区分, 以JSON传送
    /// </summary>
    [Serializable]
    public abstract class BaseExpand
    {
        [JsonIgnore]
        public long ExDatamsg { get; set; }

        public virtual string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public virtual BaseExpand FromJson(string json)
        {
            return (BaseExpand)JsonConvert.DeserializeObject(json, this.GetType());
        }
    }
}
