/*
 * Parameter unit F9: the speed threshold of the automatic report.
 * AFN 0x04 and FN 0x0101 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数F9:速度阀值
    /// </summary>
    public class ParameterEntityF9 : BaseFNEntity
    {
        public ParameterEntityF9()
        {
            AFN = 0x04;
            FN = 0x0101;
        }
        /// <summary>
        /// 设定速度；精度为1km/h ，0:无此功能
        /// </summary>
        public int MaxSpead { get; set; }
    }
}
