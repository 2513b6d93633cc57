/*
 * Real-time data unit F1: the terminal reset count.
 * AFN 0x0C and FN 0x0001 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F1:终端复位次数
    /// </summary>
    public class RealtimeUpDataEntityF1 : BaseFNEntity
    {
        public RealtimeUpDataEntityF1()
        {
            AFN = 0x0C;
            FN = 0x0001;
        }
        /// <summary>
        /// 终端自动复位次数
        /// </summary>
        public int ResetNumber { get; set; }
    }
}
