using System.Xml.Serialization;

namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 经纬度坐标
    /// </summary>
    public struct Coordinate
    {
        /// <summary>
        /// 经度:东经
        /// </summary>
        public double Longitude;
        /// <summary>
        /// 纬度：北纬
        /// </summary>
        public double Latitude;
    }
}
