/*
 * One row of the history table: a real-time frame as DataBuffer stores it, Data holding the
 * channel values (columns DATA1..DATAn). Serializable: rows that cannot be written go to
 * ED/*.err through BinarySerialize.
 */
using System;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 历史数据
    /// </summary>
    [Serializable]
    public class HistoryDataEntity : BaseDataEntity
    {
        public HistoryDataEntity()
        {
            InterfaceId = 1;
        }

        /// <summary> 记录序号(yyyyMMddHHmmssfff)
        /// </summary>
        public ulong SEQID { get; set; }
        /// <summary> 数据时间
        /// </summary>
        public DateTime TravelTime { get; set; }
        /// <summary> DBC的MD5
        /// </summary>
        public string MD5Code { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Speed { get; set; }
        public double Direction { get; set; }
        public double Mileage { get; set; }
        public double Voltage1 { get; set; }
        public int ResetNumber { get; set; }
        public int GPRSSignalStrength { get; set; }
        public string Driverid { get; set; }
        public string BaseStationid { get; set; }
        public ulong TotalRunningTime { get; set; }
        public double AccelerometerX { get; set; }
        public double AccelerometerY { get; set; }
        public double AccelerometerZ { get; set; }
        public double TerminalCirTemp { get; set; }
        /// <summary> 通道数据
        /// </summary>
        public decimal[] Data { get; set; }
    }
}
