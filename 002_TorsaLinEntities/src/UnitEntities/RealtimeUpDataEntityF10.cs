/*
 * Real-time data unit F10: acceleration on three axes.
 * AFN 0x0C and FN 0x0102 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F10:加速度
    /// </summary>
    public class RealtimeUpDataEntityF10 : BaseFNEntity
    {
        public RealtimeUpDataEntityF10()
        {
            AFN = 0x0C;
            FN = 0x0102;
        }
        /// <summary>
        /// X方向加速度
        /// </summary>
        public decimal AccelerometerX { get; set; }
        /// <summary>
        /// Y方向加速度
        /// </summary>
        public decimal AccelerometerY { get; set; }
        /// <summary>
        /// Z方向加速度
        /// </summary>
        public decimal AccelerometerZ { get; set; }
    }
}
