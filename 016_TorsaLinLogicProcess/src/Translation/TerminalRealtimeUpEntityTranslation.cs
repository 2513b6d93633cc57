/*
 * Maps the terminal's real-time upload entity to the API real-time entity and back, one field at a
 * time. GetTorsaLinAPIEntity casts the incoming UDP entity, copies every listed field into either
 * an API entity the caller supplies or a new one, and returns it. GetTerminalEntity does the
 * reverse, producing a fresh terminal entity stamped with Afn 0x0C. Both Resolve overloads copy
 * the same field list, and the only value converted is Data: its elements become nullable on the
 * API side, and nulls turn back into zero on the way to the terminal. A field added to one entity
 * has to be added to both overloads to survive a round trip.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.Translation
{
    /// <summary>
    /// 实时数据转换
    /// </summary>
    public class TerminalRealtimeUpEntityTranslation : ITranslation
    {
        /// <summary>
        /// 根据 torsalin api协议实体  转换成 终端UDP协议实体
        /// </summary>
        /// <param name="torsalinAPiProtocol"></param>
        public BaseUdpProtocolEntity GetTerminalEntity(BaseTcpProtocolEntity torsalinAPiProtocol)
        {
            // This Afn-only entity is what comes back when the request is not an API
            // RealtimeUpEntity.
            var re = new RealtimeUpEntity()
            {
                Afn = Afn
            };
            var query = torsalinAPiProtocol as API.Protocols.Entitys.RealtimeUpEntity;
            if (query != null)
            {
                re.TerminalCode = query.TerminalCode;

                // Resolve builds a new terminal entity, taking Afn from the argument and
                // TerminalCode from query itself, and that new object is the one returned.
                re = this.Resolve(query, Afn);
            }
            return re;

        }

        /// <summary>
        /// 根据 终端UDP协议 转换成 torsalin api协议实体
        /// </summary>
        /// <param name="terminalEntity"></param>
        /// <param name="torsalinAPiProtocol"></param>
        /// <returns></returns>
        public BaseTcpProtocolEntity GetTorsaLinAPIEntity(BaseUdpProtocolEntity terminalEntity, BaseTcpProtocolEntity torsalinAPiProtocol = null)
        {
            API.Protocols.Entitys.RealtimeUpEntity re = null;
            // The cast throws InvalidCastException for any other UDP entity type. The 'as' on the
            // second argument gives null for anything that is not an API real-time entity, and
            // Resolve then creates a new one.
            re = this.Resolve((RealtimeUpEntity)terminalEntity, torsalinAPiProtocol as API.Protocols.Entitys.RealtimeUpEntity);
            // Resolve has already copied the code from the same object, so this assigns the same
            // value again.
            re.TerminalCode = terminalEntity.TerminalCode;
            return re;
        }


        /// <summary>
        /// 实时数据上传
        /// </summary>
         public byte Afn { get { return 0x0C; } }

        /// <summary>
        /// 终端实时数据转换成 torsalin api协议实体
        /// </summary>
        /// <param name="item"></param>
        /// <param name="torsalinAPiProtocol"></param>
        /// <returns></returns>
        protected API.Protocols.Entitys.RealtimeUpEntity Resolve(RealtimeUpEntity item, API.Protocols.Entitys.RealtimeUpEntity torsalinAPiProtocol)
        {
            // A supplied target is filled in place: every field listed below is overwritten, any
            // other property keeps its old value, and the same instance is returned, so the
            // caller's object is changed as well.
            API.Protocols.Entitys.RealtimeUpEntity re = torsalinAPiProtocol;
            if (re == null)
            {
                re = new API.Protocols.Entitys.RealtimeUpEntity();
            }
            re.AccelerometerX = item.AccelerometerX;
            re.AccelerometerY = item.AccelerometerY;
            re.AccelerometerZ = item.AccelerometerZ;
            re.AlarmBeginTime = item.AlarmBeginTime;
            re.AlarmType = item.AlarmType;
            re.Altitude = item.Altitude;
            re.AutoID = item.AutoID;
            re.CANError = item.CANError;
            re.ChargeDischarge = item.ChargeDischarge;
            re.ClientDBCMD5Value = item.ClientDBCMD5Value;
            // A null array stays null. Otherwise each element is wrapped as a nullable decimal, so
            // {1.5, 2} becomes {1.5, 2} with no null entries.
            re.Data = item.Data == null ? null : System.Array.ConvertAll(item.Data, d => (decimal?)d);
            re.TravelTime = item.TravelTime;
            re.DBCVariableNameCount = item.DBCVariableNameCount;
            re.Destination = item.Destination;
            re.DiagnosisResult = item.DiagnosisResult;
            re.DynamicData = item.DynamicData;
            re.ErrorCode = item.ErrorCode;
            re.GPRSSignalStrength = item.GPRSSignalStrength;
            re.GPSCarSpeed = item.GPSCarSpeed;
            re.GPSData = item.GPSData;
            re.GPSDirection = item.GPSDirection;
            re.GPSMileage = item.GPSMileage;
            re.IsCache = item.IsCache;
            re.IsCanHasData = item.IsCanHasData;
            re.IsGPSPosition = item.IsGPSPosition;
            re.IsHasDynamic = item.IsHasDynamic;
            re.IsHypervelocity = item.IsHypervelocity;
            re.IsLock = item.IsLock;
            re.IsMainPowerExists = item.IsMainPowerExists;
            re.IsRealtimeCoordinate = item.IsRealtimeCoordinate;
            re.IsSlopOver = item.IsSlopOver;
            re.IsTravel = item.IsTravel;
            re.IsTriedDrive = item.IsTriedDrive;
            re.IsVehicleHasFault = item.IsVehicleHasFault;
            re.Latitude = item.Latitude;
            re.Longitude = item.Longitude;
            re.LockCarEquipmentState = item.LockCarEquipmentState;
            re.PassthroughContext = item.PassthroughContext;
            re.PassthroughMode = item.PassthroughMode;
            re.PassthroughSeq = item.PassthroughSeq;
            re.PassthroughVersion = item.PassthroughVersion;
            re.ResetNumber = item.ResetNumber;
            re.SDCardError = item.SDCardError;
            re.SleepMode = item.SleepMode;
            re.StateParameters = item.StateParameters;
            re.StatusData = item.StatusData;
            re.Switching = item.Switching;
            re.Terminal_CIR_Temp = item.Terminal_CIR_Temp;
            // TerminalCode is copied along with the data, so a supplied target's code is replaced
            // by the terminal's.
            re.TerminalCode = item.TerminalCode;
            re.TerminalState = item.TerminalState;
            re.Voltage1 = item.Voltage1;
            re.Voltage2 = item.Voltage2;
            re.Driverid = item.Driverid;
            re.BaseStationid = item.BaseStationid;
            re.AerialStatus = item.AerialStatus;
            re.TotalRunningTime = item.TotalRunningTime;
            return re;
        }


        /// <summary>
        /// 解析，参数 终端id，终端实体
        /// </summary>
        /// <param name="item"></param>
        /// <param name="afn"></param>
        /// <returns></returns>
        protected RealtimeUpEntity Resolve(API.Protocols.Entitys.RealtimeUpEntity item, byte afn)
        {
            // Every field is copied under the same name. In Data, a null element becomes 0 (for
            // example {1.5, null, 3} becomes {1.5, 0, 3}), so after a round trip a missing reading
            // can no longer be told apart from a zero.
            var re = new RealtimeUpEntity()
            {
                Afn = afn,
                AccelerometerX = item.AccelerometerX,
                AccelerometerY = item.AccelerometerY,
                AccelerometerZ = item.AccelerometerZ,
                AlarmBeginTime = item.AlarmBeginTime,
                AlarmType = item.AlarmType,
                Altitude = item.Altitude,
                AutoID = item.AutoID,
                CANError = item.CANError,
                ChargeDischarge = item.ChargeDischarge,
                ClientDBCMD5Value = item.ClientDBCMD5Value,
                Data = item.Data == null ? null : System.Array.ConvertAll(item.Data, d => d ?? 0m),
                TravelTime = item.TravelTime,
                DBCVariableNameCount = item.DBCVariableNameCount,
                Destination = item.Destination,
                DiagnosisResult = item.DiagnosisResult,
                DynamicData = item.DynamicData,
                ErrorCode = item.ErrorCode,
                GPRSSignalStrength = item.GPRSSignalStrength,
                GPSCarSpeed = item.GPSCarSpeed,
                GPSData = item.GPSData,
                GPSDirection = item.GPSDirection,
                GPSMileage = item.GPSMileage,
                IsCache = item.IsCache,
                IsCanHasData = item.IsCanHasData,
                IsGPSPosition = item.IsGPSPosition,
                IsHasDynamic = item.IsHasDynamic,
                IsHypervelocity = item.IsHypervelocity,
                IsLock = item.IsLock,
                IsMainPowerExists = item.IsMainPowerExists,
                IsRealtimeCoordinate = item.IsRealtimeCoordinate,
                IsSlopOver = item.IsSlopOver,
                IsTravel = item.IsTravel,
                IsTriedDrive = item.IsTriedDrive,
                IsVehicleHasFault = item.IsVehicleHasFault,
                Latitude = item.Latitude,
                Longitude = item.Longitude,
                LockCarEquipmentState = item.LockCarEquipmentState,
                PassthroughContext = item.PassthroughContext,
                PassthroughMode = item.PassthroughMode,
                PassthroughSeq = item.PassthroughSeq,
                PassthroughVersion = item.PassthroughVersion,
                ResetNumber = item.ResetNumber,
                SDCardError = item.SDCardError,
                SleepMode = item.SleepMode,
                StateParameters = item.StateParameters,
                StatusData = item.StatusData,
                Switching = item.Switching,
                Terminal_CIR_Temp = item.Terminal_CIR_Temp,
                TerminalCode = item.TerminalCode,
                TerminalState = item.TerminalState,
                Voltage1 = item.Voltage1,
                Voltage2 = item.Voltage2,
                Driverid = item.Driverid,
                BaseStationid = item.BaseStationid,
                AerialStatus = item.AerialStatus,
                TotalRunningTime = item.TotalRunningTime
            };
            // Always a new instance; the API entity passed in is not modified.
            return re;
        }

        /// <summary>
        /// 接口版本 0 含义未定
        /// </summary>
        public int Ver { get { return 0; } }

        /// <summary>
        /// A single static text shared by every instance and exposed through Summary.
        /// </summary>
        private static string summary = "实时数据转换";

        /// <summary>
        /// summary
        /// </summary>
        public string Summary
        {
            get { return summary; }
        }

        /// <summary>
        /// MSGSEQ
        /// </summary>
        public ushort MSGSEQ
        {
            // A fixed message sequence value returned for every call.
            get { return 60074; }
        }
    }
}
