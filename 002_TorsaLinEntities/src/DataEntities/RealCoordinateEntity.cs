/*
 * The latest position of one terminal (one row per terminal in the real-coordinate table).
 */
using System;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 实时坐标
    /// </summary>
    public class RealCoordinateEntity : BaseDataEntity
    {
        public RealCoordinateEntity()
        {
            InterfaceId = 3;
        }

        public DateTime TravelTime { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public decimal Altitude { get; set; }
        public decimal GPSDirection { get; set; }
        public decimal GPSMileage { get; set; }
        public decimal GpsSpeed { get; set; }
    }
}
