/*
 * Holds the result of an electric motor and battery fault query as a PT_BaseProtocolEntity: motor
 * status bytes, speed, torque, input voltage and current, power battery voltage, current and
 * power, cell voltage extremes with their numbers, SOC, working temperatures, relay states and
 * fault codes. The constructor sets the command type and presets MotorPower. Every other member is
 * a plain field-backed property without validation, so the caller fills each value separately and
 * nothing keeps related values consistent.
 */
using TorsaLin.Utilities.Forwarding.SydeDor;

namespace TorsaLin.Entities.Sydedor
{
    public class QueryElectricBatteryFailureResEntity : PT_BaseProtocolEntity
    {
        #region Fields
        private ushort userId;
        private ushort commandSeq;
        private ushort motorPower;
        private byte speedUpStatus;
        private byte speedUpStatusMileage;
        private byte speedUpStatusForce;
        private byte brakeStatus;
        private byte parkBrakeStatus;
        private byte relayStatus;
        private byte lineSignal;
        private byte electricalTemSignal;
        private ushort electricalRotateSpeed;
        private ushort electricalTorque;
        private ushort electricalInputVoltage;
        private ushort electricalDirectCurrent;
        private byte electricalDriveTemSignal;
        private ushort powerBatteryVoltage;
        private ushort cellBatteryMaxVoltage;
        /// <summary>
        /// Paired with cellBatteryMaxVoltage, but the two are set independently, so a number can be
        /// left stale when only the voltage is updated.
        /// </summary>
        private ushort cellBatteryMaxVoltageNumber;
        private ushort cellBatteryMinVoltage;
        private ushort cellBatteryMinVoltageNumber;
        /// <summary>
        /// A single byte, so the value is limited to 0 through 255; no narrower range is checked.
        /// </summary>
        private byte soc;
        private byte powerBatterysMaxWorkingTem;
        /// <summary>
        /// The temperatures are one byte while their number fields are two bytes, unlike the cell
        /// voltages, where both the value and its number are ushort.
        /// </summary>
        private ushort powerBatterysMaxWorkingTemNumber;
        private byte powerBatterysMinWorkingTem;
        private ushort powerBatterysMinWorkingTemNumber;
        private ushort powerBatteryCurrent;
        private ushort powerBatteryPower;
        private byte batteryWorkingTem;
        private byte batteryRelayStatus;
        /// <summary>
        /// The only reference-typed field; it stays null until assigned, so readers must allow for
        /// a missing array.
        /// </summary>
        private byte[] faultCode;
        /// <summary>
        /// A fixed two-byte value kept apart from the variable-length FaultCode array.
        /// </summary>
        private ushort bMS_FaultCode;
        #endregion

        #region Property
        public ushort UserId { get {return userId;} set{ userId=value;} }
        public ushort CommandSeq { get {return commandSeq;} set{ commandSeq=value;} }
        public ushort MotorPower { get {return motorPower;} set{ motorPower=value;} }
        public byte SpeedUpStatus { get {return speedUpStatus;} set{ speedUpStatus=value;} }
        public byte SpeedUpStatusMileage { get {return speedUpStatusMileage;} set{ speedUpStatusMileage=value;} }
        public byte SpeedUpStatusForce { get {return speedUpStatusForce;} set{ speedUpStatusForce=value;} }
        public byte BrakeStatus { get {return brakeStatus;} set{ brakeStatus=value;} }
        public byte ParkBrakeStatus { get {return parkBrakeStatus;} set{ parkBrakeStatus=value;} }
        public byte RelayStatus { get {return relayStatus;} set{ relayStatus=value;} }
        public byte LineSignal { get {return lineSignal;} set{ lineSignal=value;} }
        public byte ElectricalTemSignal { get {return electricalTemSignal;} set{ electricalTemSignal=value;} }
        public ushort ElectricalRotateSpeed { get {return electricalRotateSpeed;} set{ electricalRotateSpeed=value;} }
        public ushort ElectricalTorque { get {return electricalTorque;} set{ electricalTorque=value;} }
        public ushort ElectricalInputVoltage { get {return electricalInputVoltage;} set{ electricalInputVoltage=value;} }
        public ushort ElectricalDirectCurrent { get {return electricalDirectCurrent;} set{ electricalDirectCurrent=value;} }
        public byte ElectricalDriveTemSignal { get {return electricalDriveTemSignal;} set{ electricalDriveTemSignal=value;} }
        public ushort PowerBatteryVoltage { get {return powerBatteryVoltage;} set{ powerBatteryVoltage=value;} }
        public ushort CellBatteryMaxVoltage { get {return cellBatteryMaxVoltage;} set{ cellBatteryMaxVoltage=value;} }
        public ushort CellBatteryMaxVoltageNumber { get {return cellBatteryMaxVoltageNumber;} set{ cellBatteryMaxVoltageNumber=value;} }
        public ushort CellBatteryMinVoltage { get {return cellBatteryMinVoltage;} set{ cellBatteryMinVoltage=value;} }
        public ushort CellBatteryMinVoltageNumber { get {return cellBatteryMinVoltageNumber;} set{ cellBatteryMinVoltageNumber=value;} }
        public byte Soc { get {return soc;} set{ soc=value;} }
        public byte PowerBatterysMaxWorkingTem { get {return powerBatterysMaxWorkingTem;} set{ powerBatterysMaxWorkingTem=value;} }
        public ushort PowerBatterysMaxWorkingTemNumber { get {return powerBatterysMaxWorkingTemNumber;} set{ powerBatterysMaxWorkingTemNumber=value;} }
        public byte PowerBatterysMinWorkingTem { get {return powerBatterysMinWorkingTem;} set{ powerBatterysMinWorkingTem=value;} }
        public ushort PowerBatterysMinWorkingTemNumber { get {return powerBatterysMinWorkingTemNumber;} set{ powerBatterysMinWorkingTemNumber=value;} }
        public ushort PowerBatteryCurrent { get {return powerBatteryCurrent;} set{ powerBatteryCurrent=value;} }
        public ushort PowerBatteryPower { get {return powerBatteryPower;} set{ powerBatteryPower=value;} }
        public byte BatteryWorkingTem { get {return batteryWorkingTem;} set{ batteryWorkingTem=value;} }
        public byte BatteryRelayStatus { get {return batteryRelayStatus;} set{ batteryRelayStatus=value;} }
        /// <summary>
        /// Returns and stores the array reference itself, so changes made to the array through
        /// either side are seen by the other.
        /// </summary>
        public byte[] FaultCode { get {return faultCode;} set{ faultCode=value;} }
        public ushort BMS_FaultCode { get {return bMS_FaultCode;} set{ bMS_FaultCode=value;} }
        #endregion

        /// <summary>
        /// Runs for every instance; apart from the two assignments here, all numeric fields start
        /// at zero and FaultCode at null.
        /// </summary>
        public QueryElectricBatteryFailureResEntity()
        {
            this.CommanType = PT_CommandType.queryElectricBatteryFailureRes;

            // Presets MotorPower to 0xFFFF, which is 65535, the largest ushort, instead of the
            // zero every other numeric field gets; changing this preset changes what an unassigned
            // MotorPower reads as.
            MotorPower = 0XFFFF;
        }
    }
}
