/*
 * Parameter unit F8: the sleep mode of the automatic report.
 * AFN 0x04 and FN 0x0080 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数F8:休眠模式
    /// </summary>
    public class ParameterEntityF8 : BaseFNEntity
    {
        public ParameterEntityF8()
        {
            AFN = 0x04;
            FN = 0x0080;
        }
        /// <summary>
        /// 睡眠启动原因获取
        /// </summary>
        public byte DormancyMode { get; set; }
    }
}
