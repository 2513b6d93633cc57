/*
 * Parameter unit F11: the IDC file name.
 * AFN 0x04 and FN 0x0104 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数F11:IDC文件名称
    /// </summary>
    public class ParameterEntityF11 : BaseFNEntity
    {
        public ParameterEntityF11()
        {
            AFN = 0x04;
            FN = 0x0104;
        }
        /// <summary>
        /// IDC文件名称
        /// </summary>
        public string IdcFileName { get; set; }
    }
}
