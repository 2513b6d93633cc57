/*
 * A longitude/latitude pair in degrees. A class, so a copy of the reference writes into the item
 * held by the list (CoordConvert.ReadCoords fills the coordinates that way).
 */
using System;
using System.Runtime.Serialization;

namespace TorsaLin.API.Protocols.Entitys
{
    [Serializable]
    [DataContract(Name = "坐标")]
    public class Coordinate
    {
        /// <summary>
        /// 经度
        /// </summary>
        [DataMember(Name = "经度")]
        public double Longitude { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        [DataMember(Name = "纬度")]
        public double Latitude { get; set; }
    }
}
