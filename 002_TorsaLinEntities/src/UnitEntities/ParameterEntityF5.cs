/*
 * Parameter unit F5: the current DBC file name.
 * AFN 0x04 and FN 0x0010 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数F5:当前DBC文件名称
    /// </summary>
    public class ParameterEntityF5 : BaseFNEntity
    {
        public ParameterEntityF5()
        {
            AFN = 0x04;
            FN = 0x0010;
        }
        /// <summary>
        /// DBC文件名
        /// </summary>
        public string DBCFileName { get; set; }
    }
}
