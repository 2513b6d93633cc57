/*
 * Parameter unit F6: the current INK file name.
 * AFN 0x04 and FN 0x0020 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数F6:当前INK文件名称
    /// </summary>
    public class ParameterEntityF6 : BaseFNEntity
    {
        public ParameterEntityF6()
        {
            AFN = 0x04;
            FN = 0x0020;
        }
        /// <summary>
        /// 手写体文件名
        /// </summary>
        public string INKFileName { get; set; }
    }
}
