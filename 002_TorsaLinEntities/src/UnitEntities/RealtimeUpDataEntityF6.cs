/*
 * Real-time data unit F6: the diagnosis result text.
 * AFN 0x0C and FN 0x0020 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F6:诊断结果
    /// </summary>
    public class RealtimeUpDataEntityF6 : BaseFNEntity
    {
        public RealtimeUpDataEntityF6()
        {
            AFN = 0x0C;
            FN = 0x0020;
        }
        /// <summary>
        /// 诊断结果
        /// </summary>
        public string DiagnosisResult { get; set; }
    }
}
