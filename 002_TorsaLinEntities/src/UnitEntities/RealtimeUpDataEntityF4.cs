/*
 * Real-time data unit F4: the vehicle and terminal state flags, each 0 or 1 unless noted, and the
 * five raw state bytes.
 * AFN 0x0C and FN 0x0008 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F4:车辆状态
    /// </summary>
    public class RealtimeUpDataEntityF4 : BaseFNEntity
    {
        public RealtimeUpDataEntityF4()
        {
            AFN = 0x0C;
            FN = 0x0008;
        }
        /// <summary>
        /// GPS是否有效定位
        /// </summary>
        public int IsGpsPosition { get; set; }
        /// <summary>
        /// CAN总线上是否有数据
        /// </summary>
        public int IsCanHasData { get; set; }
        /// <summary>
        /// 主电源是否存在
        /// </summary>
        public int IsMainPowerExists { get; set; }
        /// <summary>
        /// 是否是超速
        /// </summary>
        public int IsSlopOver { get; set; }
        /// <summary>
        /// 是否是急加速
        /// </summary>
        public int IsHypervelocity { get; set; }
        /// <summary>
        /// 行车方向
        /// </summary>
        public int Destination { get; set; }
        /// <summary>
        /// 车辆锁车状态
        /// </summary>
        public int IsLock { get; set; }
        /// <summary>
        /// 终端工作状态
        /// </summary>
        public int TerminalState { get; set; }
        /// <summary>
        /// 车是否故障
        /// </summary>
        public int IsVehicleHasFault { get; set; }
        /// <summary>
        /// 车辆锁车设备状态
        /// </summary>
        public int LockCarEquipmentState { get; set; }
        /// <summary>
        /// CAN故障
        /// </summary>
        public int CanError { get; set; }
        /// <summary>
        /// 充电、放电判断
        /// </summary>
        public int ChargeDischarge { get; set; }
        /// <summary>
        /// GPRS信号场强
        /// </summary>
        public int GprsSignalStrength { get; set; }
        /// <summary>
        /// 开关量
        /// </summary>
        public int Switching { get; set; }
        /// <summary>
        /// 是否是行车
        /// </summary>
        public int IsTravel { get; set; }
        /// <summary>
        /// 是否有缓存数据
        /// </summary>
        public int IsCache { get; set; }
        /// <summary>
        /// 是否实时上传数据
        /// </summary>
        public int IsRealtimeCoordinate { get; set; }
        /// <summary>
        /// 是否试驾
        /// </summary>
        public int IsTriedDrive { get; set; }
        /// <summary>
        /// 是否处于休眠状态
        /// </summary>
        public int SleepMode { get; set; }
        /// <summary>
        /// SD卡故障
        /// </summary>
        public int SdCardError { get; set; }
        /// <summary>
        /// 状态参数
        /// </summary>
        public long StateParameters { get; set; }
        /// <summary>
        /// 状态原始字节
        /// </summary>
        public byte[] StatusData { get; set; }
    }
}
