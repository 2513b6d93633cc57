/*
 * Parameter unit F12: the CCF file name.
 * AFN 0x04 and FN 0x0108 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数F12:CCF文件名称
    /// </summary>
    public class ParameterEntityF12 : BaseFNEntity
    {
        public ParameterEntityF12()
        {
            AFN = 0x04;
            FN = 0x0108;
        }
        /// <summary>
        /// CCF文件名称
        /// </summary>
        public string CcfFileName { get; set; }
    }
}
