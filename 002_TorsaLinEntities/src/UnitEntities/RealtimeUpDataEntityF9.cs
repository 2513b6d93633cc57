/*
 * Real-time data unit F9: GPS position, altitude, direction, mileage and speed, and the raw GPS bytes.
 * AFN 0x0C and FN 0x0101 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F9:GPS信息
    /// </summary>
    public class RealtimeUpDataEntityF9 : BaseFNEntity
    {
        public RealtimeUpDataEntityF9()
        {
            AFN = 0x0C;
            FN = 0x0101;
        }
        /// <summary>
        /// 经度
        /// </summary>
        public decimal Longitude { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        public decimal Latitude { get; set; }
        /// <summary>
        /// 海拔
        /// </summary>
        public decimal Altitude { get; set; }
        /// <summary>
        /// 方向
        /// </summary>
        public decimal GpsDirection { get; set; }
        /// <summary>
        /// GPS里程
        /// </summary>
        public decimal GpsMileage { get; set; }
        /// <summary>
        /// GPS车速
        /// </summary>
        public decimal GpsCarSpeed { get; set; }
        /// <summary>
        /// GPS原始字节
        /// </summary>
        public byte[] GpsData { get; set; }
    }
}
