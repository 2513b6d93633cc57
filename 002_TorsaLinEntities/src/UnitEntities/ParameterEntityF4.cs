/*
 * Parameter unit F4: the polygon area coordinates and their coordinate system.
 * AFN 0x04 and FN 0x0008 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数F4:多边形区域坐标
    /// </summary>
    public class ParameterEntityF4 : BaseFNEntity
    {
        public ParameterEntityF4()
        {
            AFN = 0x04;
            FN = 0x0008;
        }
        /// <summary>
        /// 坐标类型: 0 原始坐标系, 1 百度坐标系, 2 谷歌坐标系
        /// </summary>
        public int CoordinateType { get; set; }
        /// <summary>
        /// 区域坐标
        /// </summary>
        public Coordinate[] Coords { get; set; }
    }
}
