/*
 * The latest state of one terminal (one row per terminal in the real-status table), taken by
 * DataBuffer from a real-time frame.
 */
using System;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 实时状态
    /// </summary>
    public class RealStatusEntity : BaseDataEntity
    {
        public RealStatusEntity()
        {
            // The value 2 sets this entity apart from the other data entities, which each set
            // their own InterfaceId (history 1, coordinate 3, real data 4, alarm 5); a second
            // entity reusing 2 could not be told from this one by that value.
            InterfaceId = 2;
        }

        public DateTime TravelTime { get; set; }
        public int CanError { get; set; }
        public int Destination { get; set; }
        public int IsCache { get; set; }
        public int IsCanHasData { get; set; }
        public int IsGPSPosition { get; set; }
        public int IsHypervelocity { get; set; }
        public int IsLock { get; set; }
        public int IsMainPowerExists { get; set; }
        public int IsRealtimeCoordinate { get; set; }
        public int IsSlopOver { get; set; }
        public int IsTravel { get; set; }
        public int IsTriedDrive { get; set; }
        public int IsVehicleHasFault { get; set; }
        public int LockCarEquipmentState { get; set; }
        public int SDCardError { get; set; }
        public int SleepMode { get; set; }
        public int TerminalState { get; set; }
        public double Voltage1 { get; set; }
        /// <summary>
        /// Voltage2 has no counterpart in HistoryDataEntity, which keeps only Voltage1.
        /// </summary>
        public double Voltage2 { get; set; }
        /// <summary>
        /// Cased GprsSignalStrength here but GPRSSignalStrength in HistoryDataEntity, so matching
        /// properties by exact name does not pair the two.
        /// </summary>
        public int GprsSignalStrength { get; set; }
        public int ResetNumber { get; set; }
        public ulong TotalRunningTime { get; set; }
    }
}
