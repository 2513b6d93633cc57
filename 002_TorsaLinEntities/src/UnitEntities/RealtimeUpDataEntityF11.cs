/*
 * Real-time data unit F11: the terminal circuit board temperature.
 * AFN 0x0C and FN 0x0104 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F11:终端电路板温度
    /// </summary>
    public class RealtimeUpDataEntityF11 : BaseFNEntity
    {
        public RealtimeUpDataEntityF11()
        {
            AFN = 0x0C;
            FN = 0x0104;
        }
        /// <summary>
        /// 终端电路板温度
        /// </summary>
        public decimal TerminalCirTemp { get; set; }
    }
}
