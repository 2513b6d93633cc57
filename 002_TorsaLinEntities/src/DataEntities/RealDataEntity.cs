/*
 * The latest data of one terminal (one row per terminal in the real-data table), Data holding the
 * channel values (columns DATA1..DATAn).
 */
using System;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 实时数据
    /// </summary>
    public class RealDataEntity : BaseDataEntity
    {
        public RealDataEntity()
        {
            InterfaceId = 4;
        }

        public DateTime TravelTime { get; set; }
        public string MD5Code { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Speed { get; set; }
        public double Direction { get; set; }
        public double Mileage { get; set; }
        public string BaseStationid { get; set; }
        public string Driverid { get; set; }
        public double AccelerometerX { get; set; }
        public double AccelerometerY { get; set; }
        public double AccelerometerZ { get; set; }
        public double TerminalCirTemp { get; set; }
        /// <summary> 通道数据
        /// </summary>
        public decimal[] Data { get; set; }
    }
}
