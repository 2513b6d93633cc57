/*
 * Real-time data unit F16: the raw IC card bytes of the driver.
 * AFN 0x0C and FN 0x0180 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F16:司机IC卡
    /// </summary>
    public class RealtimeUpDataEntityF16 : BaseFNEntity
    {
        public RealtimeUpDataEntityF16()
        {
            AFN = 0x0C;
            FN = 0x0180;
        }
        /// <summary>
        /// IC卡号
        /// </summary>
        public byte[] ICCard { get; set; }
    }
}
