/*
 * Parameter unit F7: maximum driving time and minimum resting time.
 * AFN 0x04 and FN 0x0040 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数F7:最大驾驶时间和最小休息时间
    /// </summary>
    public class ParameterEntityF7 : BaseFNEntity
    {
        public ParameterEntityF7()
        {
            AFN = 0x04;
            FN = 0x0040;
        }
        /// <summary>
        /// 连续驾驶停车提醒时长阈值, 单位：min
        /// </summary>
        public ushort MaximumContinuousDrivingTime { get; set; }
        /// <summary>
        /// 休息时间
        /// </summary>
        public ushort MinimumContinuousRestingTime { get; set; }
    }
}
