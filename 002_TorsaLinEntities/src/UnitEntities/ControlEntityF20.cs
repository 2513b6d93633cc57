/*
 * Control unit F20: pass-through bytes with their version.
 * AFN 0x05 and FN 0x0208 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 控制F20:透传数据
    /// </summary>
    public class ControlEntityF20 : BaseFNEntity
    {
        public ControlEntityF20()
        {
            AFN = 0x05;
            FN = 0x0208;
        }
        /// <summary>
        /// 透传版本
        /// </summary>
        public byte PassthroughVersion { get; set; }
        /// <summary>
        /// 透传内容
        /// </summary>
        public byte[] PassthroughByte { get; set; }
    }
}
