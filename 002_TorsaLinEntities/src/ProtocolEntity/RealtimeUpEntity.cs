using System;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities;

namespace TorsaLin.Entities.ProtocolEntity
{
    /// <summary> 实时上传数据实体
    /// </summary>
    public class RealtimeUpEntity : TerminalBaseProtocolEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public RealtimeUpEntity()
        {
            Data = new decimal?[CoreConfig.Create().OptionConfig.Channel];
            Afn = 0x0c;
            DateTime t = DateTime.Now;
            string auto = t.ToString("yyyyMMddHHmmssff");
            AutoId = ulong.Parse(auto);
        }

        /// <summary> 发送命令应答返回序列
        /// </summary>
        private byte rxSeq;
        /// <summary> 发送命令应答返回序列
        /// </summary>
        public byte RxSeq
        {
            get { return rxSeq; }
            set { rxSeq = value; }
        }

        /// <summary> 上报指令
        /// </summary>
        public byte SendOrder;
        /// <summary> GPS接收机状态
        /// </summary>
        public byte GpsLineStatus;
        /// <summary> GPS是否有效定位
        /// </summary>
        public bool GpsIsValid;
        /// <summary> 累计运行时间
        /// </summary>
        public uint TotalRunningTime;
        /// <summary> 有GPS是否有效定位
        /// </summary>
        public int IsGpsPosition;
        /// <summary> CAN总线上是否有数据
        /// </summary>
        public int IsCanHasData;
        /// <summary> 主电源是否存在
        /// </summary>
        public int IsMainPowerExists;
        /// <summary> 是否是超速
        /// </summary>
        public int IsSlopOver;
        /// <summary> 是否是急加速
        /// </summary>
        public int IsHypervelocity;
        /// <summary> 行车方向
        /// </summary>
        public int Destination;
        /// <summary> 累计行驶的总里程
        /// </summary>
        public uint TotalFlow;

        /// <summary> X方向加速度
        /// </summary>
        public decimal AccelerometerX;
        /// <summary> Y方向加速度
        /// </summary>
        public decimal AccelerometerY;
        /// <summary> z方向加速度
        /// </summary>
        public decimal AccelerometerZ;
        /// <summary> 终端电路板温度
        /// </summary>
        public decimal TerminalCirTemp;
        /// <summary> SD卡存储状态
        /// </summary>
        public byte SdCardStatus;
        /// <summary> 车辆锁车状态
        /// </summary>
        public int IsLock;
        /// <summary> 车是否故障
        /// </summary>
        public int IsVehicleHasFault;
        /// <summary> 车辆锁车设备状态
        /// </summary>
        public int LockCarEquipmentState;
        /// <summary> 终端工作状态
        /// </summary>
        public int TerminalState;
        /// <summary> 是否有缓存数据
        /// </summary>
        public int IsCache;
        /// <summary> 是否是行车
        /// </summary>
        public int IsTravel;
        /// <summary> 是否实时上传数据
        /// </summary>
        public int IsRealtimeCoordinate;
        /// <summary> 是否处于休眠状态
        /// </summary>
        public int SleepMode;
        /// <summary> 是否试驾
        /// </summary>
        public int IsTriedDrive;
        /// <summary> 充电、放电判断
        /// </summary>
        public int ChargeDischarge; 
        /// <summary> SD卡故障
        /// </summary>
        public int SdCardError;
        /// <summary>  CAN故障
        /// </summary>
        public int CanError; 
        /// <summary> 充电状态
        /// </summary>
        public int Charge;
        /// <summary> 放电状态
        /// </summary>
        public int Discharge;
        /// <summary> 自增编号  
        /// </summary>
        public ulong AutoId;
        /// <summary> 动力电池数据是否需要查数据库
        /// </summary>
        public bool IsHasDynamic;
        /// <summary> 错误码
        /// </summary>
        public string ErrorCode;
        /// <summary> 终端自动复位次数
        /// </summary>
        public int ResetNumber;
        /// <summary> GPRS信号场强 
        /// </summary>
        public int GprsSignalStrength;

        /// <summary> 模拟量电压1
        /// </summary>
        public double Voltage1;
        /// <summary> 模拟量电压2
        /// </summary>
        public double Voltage2;
  
        /// <summary> 用于发送时使用的 左边 是感知端的Md5 
        /// </summary>
        public string ClientDbcmd5Value;

        /// <summary> Can响应数据列表
        /// </summary>
        private VirtualCanItem[] canResponsetList;
        /// <summary> Can响应数据列表
        /// </summary>
        public VirtualCanItem[] CanResponsetList
        {
            get { return canResponsetList; }
            set { canResponsetList = value; }
        }

        /// <summary> 纬度
        /// </summary>
        public double Latitude;
        /// <summary> 经度
        /// </summary>
        public double Longitude;
        /// <summary> 海拔
        /// </summary>
        public double Altitude;
        /// <summary> GPS速度
        /// </summary>
        public double GpsCarSpeed;
        /// <summary> 方向角
        /// </summary>
        public double GpsDirection;
        /// <summary> gps里程
        /// </summary>
        public double GpsMileage;

        /// <summary> 切换次数
        /// </summary>
        public int Switching;
        /// <summary> 警报类型
        /// </summary>
        public int AlarmType;
        /// <summary> 警报发生开始时间
        /// </summary>
        public DateTime AlarmBeginTime;

        /// <summary> 状态参数
        /// </summary>
        public long StateParameters;

        /// <summary>
        /// 转换从Can收到的数据为事项集合
        /// </summary>
        private ChargeEvent can2ChargeEvent;
        /// <summary>
        /// 转换从Can收到的数据为事项集合
        /// </summary>
        public ChargeEvent Can2ChargeEvent
        {
            get { return can2ChargeEvent; }
            set { can2ChargeEvent = value; }
        }

        /// <summary> 诊断结果
        /// </summary>
        public string DiagnosisResult;

        /// <summary> 充电枪号
        /// </summary>
        private string chargePipeNo;
        /// <summary> 充电枪号
        /// </summary>
        public string ChargePipeNo
        {
            get { return chargePipeNo; }
            set { chargePipeNo = value; }
        }

        /// <summary> 启动充电时间
        /// </summary>
        private DateTime startChargeTime;
        /// <summary> 启动充电时间
        /// </summary>
        public DateTime StartChargeTime
        {
            get { return startChargeTime; }
            set { startChargeTime = value; }
        }

        /// <summary> Can有效错误数
        /// </summary>
        public ushort DbcVariableNameCount;

        /// <summary> 每个点的数据
        /// </summary>
        public decimal?[] Data;

        /// <summary> 超时错误
        /// </summary>
        private bool isTraveTimeError;
        /// <summary> 超时错误
        /// </summary>
        public bool IsTraveTimeError
        {
            get { return isTraveTimeError; }
            set { isTraveTimeError = value; }
        }
    }

    /// <summary> 响应实体
    /// </summary>
    public class ResponseEntity : TerminalBaseProtocolEntity
    {
    }
}
