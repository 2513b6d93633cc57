/*
 * Real-time data unit F18: total running time.
 * AFN 0x0C and FN 0x0202 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F18:累计运行时间
    /// </summary>
    public class RealtimeUpDataEntityF18 : BaseFNEntity
    {
        public RealtimeUpDataEntityF18()
        {
            AFN = 0x0C;
            FN = 0x0202;
        }
        /// <summary>
        /// 累计运行时间
        /// </summary>
        public ulong TotalRunningTime { get; set; }
    }
}
