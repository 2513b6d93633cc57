/*
 * Parameter unit F3: the destination coordinates.
 * AFN 0x04 and FN 0x0004 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数F3:组合地名(目的地)
    /// </summary>
    public class ParameterEntityF3 : BaseFNEntity
    {
        public ParameterEntityF3()
        {
            AFN = 0x04;
            FN = 0x0004;
        }
        /// <summary>
        /// 目的地
        /// </summary>
        public Coordinate[] Destination { get; set; }
    }
}
