/*
 * Real-time data unit F14: the antenna status byte.
 * AFN 0x0C and FN 0x0120 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F14:天线状态
    /// </summary>
    public class RealtimeUpDataEntityF14 : BaseFNEntity
    {
        public RealtimeUpDataEntityF14()
        {
            AFN = 0x0C;
            FN = 0x0120;
        }
        /// <summary>
        /// 天线状态
        /// </summary>
        public byte AerialStatus { get; set; }
    }
}
