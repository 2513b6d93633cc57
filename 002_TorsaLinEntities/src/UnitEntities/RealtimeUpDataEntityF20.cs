/*
 * Real-time data unit F20: pass-through data with its version and mode.
 * AFN 0x0C and FN 0x0208 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F20:透传数据
    /// </summary>
    public class RealtimeUpDataEntityF20 : BaseFNEntity
    {
        public RealtimeUpDataEntityF20()
        {
            AFN = 0x0C;
            FN = 0x0208;
        }
        /// <summary>
        /// 透传版本
        /// </summary>
        public byte PassthroughVersion { get; set; }
        /// <summary>
        /// 透传模式
        /// </summary>
        public byte PassthroughMode { get; set; }
        /// <summary>
        /// 透传内容
        /// </summary>
        public byte[] PassthroughContext { get; set; }
    }
}
