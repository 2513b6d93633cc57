/*
 * Real-time data unit F3: the two supply voltages.
 * AFN 0x0C and FN 0x0004 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F3:电压
    /// </summary>
    public class RealtimeUpDataEntityF3 : BaseFNEntity
    {
        public RealtimeUpDataEntityF3()
        {
            AFN = 0x0C;
            FN = 0x0004;
        }
        /// <summary>
        /// 电压1
        /// </summary>
        public double Voltage1 { get; set; }
        /// <summary>
        /// 电压2
        /// </summary>
        public double Voltage2 { get; set; }
    }
}
