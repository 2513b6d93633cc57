using System;

namespace TorsaLin.Forward
{
    public class BaseExchangeProtocolEntity
    {
        /// <summary>
        /// VIN码
        /// </summary>
        public string Vin { get; set; }
        /// <summary>
        /// 终端编码
        /// </summary>
        public UInt32 TerminalCode { get; set; }
        /// <summary>
        /// 行车状态
        /// </summary>
        public bool IsDriving { get; set; }
        /// <summary>
        /// 行车时间
        /// </summary>
        public DateTime TravelTime { get; set; }
        /// <summary>
        /// 充放电标志
        /// </summary>
        public byte ChargeOrDischarge { get; set; }
        /// <summary>
        /// GPS定位是否有效
        /// </summary>
        public byte IsGpsEffective { get; set; }
        /// <summary>
        /// 纬度信息
        /// </summary>
        public decimal Latitude { get; set; }
        /// <summary>
        /// 经度信息
        /// </summary>
        public decimal Longitude { get; set; }
        /// <summary>
        /// 海拔高度
        /// </summary>
        public double Altitude { get; set; }
        /// <summary>
        /// GPS车速
        /// </summary>
        public decimal GPSSpeed { get; set; }
        /// <summary>
        /// 方向
        /// </summary>
        public decimal GPSDirection { get; set; }
        /// <summary>
        /// GPS 里程数
        /// </summary>
        public decimal GPSMileage { get; set; }
        /// <summary>
        /// 校验码
        /// </summary>
        public string Md5Code { get; set; }

        /// <summary>
        /// 统计DBC变量个数
        /// </summary>
        public UInt16 DbcVariablesCount { get; set; }
        /// <summary>
        /// DBC 变量
        /// </summary>
        public Decimal[] VariablesData { get; set; }
    }
}
