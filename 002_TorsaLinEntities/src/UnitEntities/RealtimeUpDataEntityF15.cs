/*
 * Real-time data unit F15: the raw base station bytes.
 * AFN 0x0C and FN 0x0140 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F15:基站
    /// </summary>
    public class RealtimeUpDataEntityF15 : BaseFNEntity
    {
        public RealtimeUpDataEntityF15()
        {
            AFN = 0x0C;
            FN = 0x0140;
        }
        /// <summary>
        /// 基站信息
        /// </summary>
        public byte[] BaseStation { get; set; }
    }
}
