/*
 * Handles a terminal's real-time upload. It copies the header and units of the parsed packet into
 * a new RealtimeUpEntity, fills its fields from each recognized unit looked up by FN key, and
 * passes every other unit to a plugin unit handler. Packets from terminals not in
 * OnlineTerminalManager are logged and dropped. For an online terminal it may queue an
 * acknowledgement, then pushes the entity to the data and alarm buffers and refreshes the
 * terminal's receive state. It then forwards the entity to any registered real-time transmission
 * targets and finally reconciles the terminal's DBC variable MD5 and count. GetEntityUnit is the
 * typed lookup behind every unit block, and CreateDataExchangeEntity and CreateInteractionBytes
 * read the same entity fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Core;
using TorsaLin.Core.AlarmFault;
using TorsaLin.Core.DBCVariable;
using TorsaLin.Core.SyncInteractive;
using TorsaLin.Core.TerminalSend;
using TorsaLin.DataProvider.Buffer;
using TorsaLin.DataProvider.Cache;
using TorsaLin.Entities;
using TorsaLin.Entities.DataEntities;
using TorsaLin.Entities.UnitEntities;
using torsaLin.Logs;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities;
using TorsaLin.Utilities.DataAccess;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities.Queue;
using RealtimeUpEntity = TorsaLin.Entities.UnitEntities.RealtimeUpEntity;

namespace TorsaLin.Logic.Process.Terminal
{
  /// <summary>
  /// Holds no state besides the two injected properties, and PluginRefrectionManager must be set
  /// before BeginWork routes units it does not decode itself.
  /// </summary>
  public class TerminalData : IUdpLogic
  {
    private static string summary = "终端实时数据";
    private IBaseUdpProtocolEntityMethod protocolEntityMethod;
    private IPluginRefrectionManager pluginRefrectionManager;

    /// <summary>
    /// Function code this handler reports through IUdpLogic; the acknowledgement built in BeginWork
    /// uses code 0 instead.
    /// </summary>
    public byte Afn
    {
      get
      {
        return 12;
      }
    }

    public string Summary
    {
      get
      {
        return TerminalData.summary;
      }
    }

    /// <summary>
    /// Reads sourceEntity.ProtocolEntity without a null check, so the caller must supply a parsed
    /// packet; every step after the online check works on the one RealtimeUpEntity created here.
    /// </summary>
    public void BeginWork(WaitUdpProcessEntity sourceEntity)
    {
      BaseUdpProtocolEntity udpData = sourceEntity.ProtocolEntity;
      RealtimeUpEntity entity = new RealtimeUpEntity()
      {
        Afn = udpData.Afn,
        Answer = udpData.Answer,
        TravelTime = udpData.TravelTime,
        TerminalCode = udpData.TerminalCode,
        Length = udpData.Length,
        Seq = udpData.Seq
      };
      // The raw units travel with the real-time record alongside the fields decoded from them
      // below.
      entity.Units.AddRange((IEnumerable<IUnitEntity>) udpData.Units);
      // An offline terminal ends processing here, so nothing is buffered, acknowledged or
      // forwarded for it.
      TerminalEntity terminalEntity = OnlineTerminalManager.Instance.Find(entity.TerminalCode);
      if (terminalEntity == null)
      {
        // The base config cache only chooses the log wording: a known terminal is logged with its
        // bar code and invariant-culture code, an unknown one with the raw terminal code.
        TerminalBaseConfigEntity baseConfigEntity = BaseTerminalCache.Create().Query(entity.TerminalCode);
        if (baseConfigEntity != null)
          LogProvider.Create().Write(EventType.Warning, "终端:'" + baseConfigEntity.BarCode + "(" + ((BaseDataEntity) baseConfigEntity).TerminalCode.ToString((IFormatProvider) CultureInfo.InvariantCulture) + ")' 不在线,数据丢弃.");
        else
          LogProvider.Create().Write(EventType.Warning, "终端:'" + (object) entity.TerminalCode + "' 不存在,数据丢弃.");
      }
      else
      {
        terminalEntity.LastRealEntity = (object) entity;
        // Collects the FN key of every unit decoded inline below, so the fallback loop can skip
        // exactly those.
        List<ushort> handlerList = new List<ushort>();
        // Each block looks up one FN key with GetEntityUnit; a missing unit, or one of a different
        // type, yields null and leaves the matching entity fields untouched.
        ushort key1 = (ushort) 1;
        RealtimeUpDataEntityF1 entityUnit1 = this.GetEntityUnit<RealtimeUpDataEntityF1>(udpData, key1);
        if (entityUnit1 != null)
        {
          entity.ResetNumber = entityUnit1.ResetNumber;
          handlerList.Add(key1);
        }
        ushort key2 = (ushort) 2;
        RealtimeUpDataEntityF2 entityUnit2 = this.GetEntityUnit<RealtimeUpDataEntityF2>(udpData, key2);
        if (entityUnit2 != null)
        {
          // A unit under this key overrides the header travel time copied at construction.
          entity.TravelTime = entityUnit2.TravelTime;
          handlerList.Add(key2);
        }
        ushort key3 = (ushort) 4;
        RealtimeUpDataEntityF3 entityUnit3 = this.GetEntityUnit<RealtimeUpDataEntityF3>(udpData, key3);
        if (entityUnit3 != null)
        {
          entity.Voltage1 = entityUnit3.Voltage1;
          entity.Voltage2 = entityUnit3.Voltage2;
          handlerList.Add(key3);
        }
        ushort key4 = (ushort) 8;
        RealtimeUpDataEntityF4 entityUnit4 = this.GetEntityUnit<RealtimeUpDataEntityF4>(udpData, key4);
        if (entityUnit4 != null)
        {
          entity.CANError = entityUnit4.CanError;
          entity.ChargeDischarge = entityUnit4.ChargeDischarge;
          entity.Destination = entityUnit4.Destination;
          entity.GPRSSignalStrength = entityUnit4.GprsSignalStrength;
          entity.IsCache = entityUnit4.IsCache;
          entity.IsCanHasData = entityUnit4.IsCanHasData;
          entity.IsGPSPosition = entityUnit4.IsGpsPosition;
          entity.IsHypervelocity = entityUnit4.IsHypervelocity;
          entity.IsLock = entityUnit4.IsLock;
          entity.IsMainPowerExists = entityUnit4.IsMainPowerExists;
          entity.IsRealtimeCoordinate = entityUnit4.IsRealtimeCoordinate;
          entity.IsSlopOver = entityUnit4.IsSlopOver;
          entity.IsVehicleHasFault = entityUnit4.IsVehicleHasFault;
          entity.IsTravel = entityUnit4.IsTravel;
          entity.IsTriedDrive = entityUnit4.IsTriedDrive;
          entity.LockCarEquipmentState = entityUnit4.LockCarEquipmentState;
          entity.SDCardError = entityUnit4.SdCardError;
          entity.SleepMode = entityUnit4.SleepMode;
          entity.StateParameters = entityUnit4.StateParameters;
          entity.StatusData = entityUnit4.StatusData;
          entity.Switching = entityUnit4.Switching;
          entity.TerminalState = entityUnit4.TerminalState;
          handlerList.Add(key4);
        }
        ushort key5 = (ushort) 32;
        RealtimeUpDataEntityF6 entityUnit5 = this.GetEntityUnit<RealtimeUpDataEntityF6>(udpData, key5);
        if (entityUnit5 != null)
        {
          entity.DiagnosisResult = entityUnit5.DiagnosisResult;
          handlerList.Add(key5);
        }
        ushort key6 = (ushort) 64;
        RealtimeUpDataEntityF7 entityUnit6 = this.GetEntityUnit<RealtimeUpDataEntityF7>(udpData, key6);
        if (entityUnit6 != null)
        {
          entity.AlarmBeginTime = entityUnit6.AlarmBeginTime;
          entity.AlarmType = entityUnit6.AlarmType;
          handlerList.Add(key6);
        }
        ushort key7 = (ushort) 257;
        RealtimeUpDataEntityF9 entityUnit7 = this.GetEntityUnit<RealtimeUpDataEntityF9>(udpData, key7);
        if (entityUnit7 != null)
        {
          entity.Altitude = entityUnit7.Altitude;
          entity.GPSCarSpeed = entityUnit7.GpsCarSpeed;
          entity.GPSData = entityUnit7.GpsData;
          entity.GPSDirection = entityUnit7.GpsDirection;
          entity.GPSMileage = entityUnit7.GpsMileage;
          entity.Latitude = entityUnit7.Latitude;
          entity.Longitude = entityUnit7.Longitude;
          handlerList.Add(key7);
        }
        ushort key8 = (ushort) 258;
        RealtimeUpDataEntityF10 entityUnit8 = this.GetEntityUnit<RealtimeUpDataEntityF10>(udpData, key8);
        if (entityUnit8 != null)
        {
          entity.AccelerometerX = entityUnit8.AccelerometerX;
          entity.AccelerometerY = entityUnit8.AccelerometerY;
          entity.AccelerometerZ = entityUnit8.AccelerometerZ;
          handlerList.Add(key8);
        }
        ushort key9 = (ushort) 260;
        RealtimeUpDataEntityF11 entityUnit9 = this.GetEntityUnit<RealtimeUpDataEntityF11>(udpData, key9);
        if (entityUnit9 != null)
        {
          entity.Terminal_CIR_Temp = entityUnit9.TerminalCirTemp;
          handlerList.Add(key9);
        }
        ushort key10 = (ushort) 264;
        RealtimeUpDataEntityF12 entityUnit10 = this.GetEntityUnit<RealtimeUpDataEntityF12>(udpData, key10);
        if (entityUnit10 != null)
        {
          entity.ErrorCode = entityUnit10.ErrorCode;
          handlerList.Add(key10);
        }
        ushort key11 = (ushort) 288;
        RealtimeUpDataEntityF14 entityUnit11 = this.GetEntityUnit<RealtimeUpDataEntityF14>(udpData, key11);
        if (entityUnit11 != null)
        {
          entity.AerialStatus = entityUnit11.AerialStatus;
          handlerList.Add(key11);
        }
        ushort key12 = (ushort) 320;
        RealtimeUpDataEntityF15 entityUnit12 = this.GetEntityUnit<RealtimeUpDataEntityF15>(udpData, key12);
        if (entityUnit12 != null)
        {
          // Byte arrays become uppercase hex with the dashes removed, e.g. bytes 0x1A,0x2B give
          // "1A2B"; a null array leaves BaseStationid as it was.
          if (entityUnit12.BaseStation != null)
            entity.BaseStationid = BitConverter.ToString(entityUnit12.BaseStation).Replace("-", string.Empty);
          handlerList.Add(key12);
        }
        ushort key13 = (ushort) 384;
        RealtimeUpDataEntityF16 entityUnit13 = this.GetEntityUnit<RealtimeUpDataEntityF16>(udpData, key13);
        if (entityUnit13 != null)
        {
          // The same hex conversion turns the card bytes into Driverid.
          if (entityUnit13.ICCard != null)
            entity.Driverid = BitConverter.ToString(entityUnit13.ICCard).Replace("-", string.Empty);
          handlerList.Add(key13);
        }
        ushort key14 = (ushort) 514;
        RealtimeUpDataEntityF18 entityUnit14 = this.GetEntityUnit<RealtimeUpDataEntityF18>(udpData, key14);
        if (entityUnit14 != null)
        {
          // A zero running time is not copied, so the entity keeps its initial value.
          if ((long) entityUnit14.TotalRunningTime != 0L)
            entity.TotalRunningTime = entityUnit14.TotalRunningTime;
          handlerList.Add(key14);
        }
        ushort key15 = (ushort) 520;
        RealtimeUpDataEntityF20 entityUnit15 = this.GetEntityUnit<RealtimeUpDataEntityF20>(udpData, key15);
        if (entityUnit15 != null)
        {
          entity.PassthroughContext = entityUnit15.PassthroughContext;
          entity.PassthroughMode = entityUnit15.PassthroughMode;
          entity.PassthroughVersion = entityUnit15.PassthroughVersion;
          handlerList.Add(key15);
        }
        ushort key16 = (ushort) 528;
        RealtimeUpDataEntityF21 entityUnit16 = this.GetEntityUnit<RealtimeUpDataEntityF21>(udpData, key16);
        if (entityUnit16 != null)
        {
          entity.ClientDBCMD5Value = entityUnit16.ClientDbcmd5Value;
          if (entityUnit16.Data != null)
          {
            // Data shorter than the configured Channel count is padded with zeros, e.g. Channel 8
            // and 5 received values give 8 entries with the last 3 zero; an array of equal or
            // greater length is used as is, without trimming.
            if (entityUnit16.Data.Length < CoreConfig.Create().OptionConfig.Channel)
            {
              entity.Data = new decimal[CoreConfig.Create().OptionConfig.Channel];
              Array.Copy((Array) entityUnit16.Data, 0, (Array) entity.Data, 0, entityUnit16.Data.Length);
            }
            else
              entity.Data = entityUnit16.Data;
          }
          entity.DBCVariableNameCount = entityUnit16.DBCVariableNameCount;
          entity.DynamicData = entityUnit16.DynamicData;
          entity.IsHasDynamic = entityUnit16.IsHasDynamic;
          handlerList.Add(key16);
        }
        else
        {
          // Without this unit the entity still gets an empty MD5 and a zero-filled array of
          // Channel length, so Data is not left unset in this case, and the DBC step below is
          // skipped by the empty MD5.
          entity.ClientDBCMD5Value = string.Empty;
          entity.Data = new decimal[CoreConfig.Create().OptionConfig.Channel];
        }
        // Equal counts mean every unit was decoded inline and the loop is skipped; otherwise each
        // unit whose FN is not in handlerList goes to the plugin handler for its AFN and FN, and a
        // missing handler is logged as an error. Only FN is compared against handlerList, not AFN.
        if (handlerList.Count != udpData.Units.Count)
        {
          foreach (IUnitEntity unit in udpData.Units)
          {
            if (!handlerList.Contains(unit.FN))
            {
              IUdpUnitLogic logicUnitMethod = PluginRefrectionManager.GetLogicUnitMethod(unit.AFN, unit.FN);
              if (logicUnitMethod != null)
                logicUnitMethod.Process(udpData, terminalEntity, sourceEntity);
              else
                LogProvider.Create().Write(EventType.Error, string.Format("系统没有找到对应的 数据单元处理逻辑,请确认是否添加 AFN:{0},FN:{1}", (object) unit.AFN, (object) unit.FN));
            }
          }
        }
        // When the packet asks for an answer, an acknowledgement with Afn 0, a single FN 1 unit
        // and the same Seq is queued to the sender's endpoint; the tag shows Afn in hex, e.g. Afn
        // 12 and Seq 5 give "Sanf:C,Sseq5".
        if (entity.Answer)
        {
          BaseUdpProtocolEntity udpProtocolEntity = new BaseUdpProtocolEntity()
          {
            TerminalCode = entity.TerminalCode,
            Answer = true,
            Seq = entity.Seq,
            Afn = (byte) 0
          };
          udpProtocolEntity.Units.Add((IUnitEntity) new BaseFNEntity()
          {
            AFN = udpProtocolEntity.Afn,
            FN = (ushort) 1
          });
          TerminalSendBuffer.Instance.Push(udpProtocolEntity, terminalEntity, sourceEntity.Point, string.Format("Sanf:{0},Sseq{1}", (object) entity.Afn.ToString("X"), (object) entity.Seq));
        }
        // The entity reaches the data and alarm buffers before the terminal's state is refreshed
        // and before real-time forwarding.
        DataBuffer.Create().Push(entity);
        TerminalAlarmBuffer.Instance.Push(entity);
        // Marks the terminal as just heard from and records this Seq, then writes the terminal
        // back to the online manager.
        terminalEntity.LastReciveOrSendTime = DateTime.Now;
        terminalEntity.ReciveOrSendState = true;
        terminalEntity.LastReciveSEQ = entity.Seq;
        OnlineTerminalManager.Instance.Update(terminalEntity);
        // Sends the entity only to targets registered for this terminal code.
        this.SyncDataInteractive(entity, terminalEntity);
        // Base station and driver ids are copied onto the terminal whenever they differ, so a
        // packet without those units overwrites the terminal's values with whatever the new entity
        // holds.
        if (terminalEntity.BaseStationid != entity.BaseStationid)
          terminalEntity.BaseStationid = entity.BaseStationid;
        if (terminalEntity.Driverid != entity.Driverid)
          terminalEntity.Driverid = entity.Driverid;
        // The DBC reconciliation below runs only when IsHasDynamic is set, a value copied only
        // from the key-528 unit.
        if (!entity.IsHasDynamic)
          return;
        if (!string.IsNullOrEmpty(entity.ClientDBCMD5Value))
        {
          // Nothing to do when the terminal already holds this MD5 together with the same variable
          // count loaded from the database.
          if (terminalEntity.DBCVariableInitDBTotalCount == entity.DBCVariableNameCount && terminalEntity.CurrentDBCMD5Context == entity.ClientDBCMD5Value)
            return;
          // If the DBC for this MD5 and count is not yet complete, the terminal records the
          // announced count and MD5 and an update request is queued with the terminal code and
          // travel time; DBCVariableInitDBTotalCount is left alone here, so the check above keeps
          // failing until the complete branch runs.
          if (!VariableDBCToGetUpdates.Instance.DBCVaribableIsIntegrated(entity.ClientDBCMD5Value, entity.DBCVariableNameCount))
          {
            terminalEntity.DBCVariableTotalCount = entity.DBCVariableNameCount;
            if (terminalEntity.CurrentDBCMD5Context != entity.ClientDBCMD5Value)
              terminalEntity.CurrentDBCMD5Context = entity.ClientDBCMD5Value;
            VariableDBCToGetUpdates.Instance.Push(entity.ClientDBCMD5Value, entity.TerminalCode, terminalEntity, entity.DBCVariableNameCount, entity.TravelTime);
          }
          else
          {
            // Complete DBC: syncs the terminal's loaded count and, only when the MD5 changes,
            // queues a usage record with the lowercased MD5, the terminal code and the packet's
            // travel time as its start.
            bool flag = false;
            if (terminalEntity.DBCVariableInitDBTotalCount != entity.DBCVariableNameCount)
              terminalEntity.DBCVariableInitDBTotalCount = entity.DBCVariableNameCount;
            if (terminalEntity.CurrentDBCMD5Context != entity.ClientDBCMD5Value)
            {
              flag = true;
              terminalEntity.CurrentDBCMD5Context = entity.ClientDBCMD5Value;
              if (flag)
              {
                DbcTerminalUseredRecordEntity terminalUseredRecordEntity = new DbcTerminalUseredRecordEntity();
                terminalUseredRecordEntity.Md5Code = entity.ClientDBCMD5Value.ToLower();
                ((BaseDataEntity) terminalUseredRecordEntity).TerminalCode = entity.TerminalCode;
                terminalUseredRecordEntity.BeginTime = entity.TravelTime;
                DbcTerminalUseredRecordEntity entity1 = terminalUseredRecordEntity;
                DbcTerminalUsedRecordBuffer.Create().Push((BaseDataEntity) entity1);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Looks up the transmission points registered for the terminal code and pushes the packet to
    /// RealDataTransmissionSendBuffer; no entry means nothing is sent. The cast to RealtimeUpEntity
    /// needs the argument to be one, as it is at the BeginWork call.
    /// </summary>
    public void SyncDataInteractive(BaseUdpProtocolEntity protocol, TerminalEntity terminalEntity)
    {
      Dictionary<string, SyncPoint> dictionary = (Dictionary<string, SyncPoint>) null;
      SyncDataInteractiveSupervise.Instance.RealDataTransmissionDictionary.TryGetValue(protocol.TerminalCode, out dictionary);
      if (dictionary == null)
        return;
      RealDataTransmissionSendBuffer.Instance.Push((RealtimeUpEntity) protocol, dictionary);
    }

    /// <summary>
    /// Returns the unit stored under fn in UnitsDictionary cast to T, or null when the key is
    /// absent or the unit is of another type; the unit's AFN is not checked.
    /// </summary>
    public T GetEntityUnit<T>(BaseUdpProtocolEntity protoentity, ushort fn) where T : class
    {
      IUnitEntity unitEntity;
      protoentity.UnitsDictionary.TryGetValue(fn, out unitEntity);
      return unitEntity as T;
    }

    /// <summary>
    /// Builds an exchange record that always holds travel time, both voltages and status data, then
    /// adds positioning when key 257 is present and dynamic DBC data when key 528 is present, in
    /// that order.
    /// </summary>
    private DataExchangeEntity CreateDataExchangeEntity(RealtimeUpEntity entity)
    {
      DataExchangeEntity dataExchangeEntity = new DataExchangeEntity()
      {
        TerminalCode = entity.TerminalCode,
        UserFlag = "1"
      };
      dataExchangeEntity.ProtocolUnitEntities.Add((ProtocolUnitEntity) new DataTravelTimUnitEntity()
      {
        TravelTime = entity.TravelTime
      });
      dataExchangeEntity.ProtocolUnitEntities.Add((ProtocolUnitEntity) new SupplyVoltageUnitEntity()
      {
        Voltage1 = entity.Voltage1,
        Voltage2 = entity.Voltage2
      });
      dataExchangeEntity.ProtocolUnitEntities.Add((ProtocolUnitEntity) new DeviceStatusUnitEntity()
      {
        Data = entity.StatusData
      });
      if (entity.UnitsDictionary.ContainsKey((ushort) 257))
        dataExchangeEntity.ProtocolUnitEntities.Add((ProtocolUnitEntity) new PositioningUnitEntity()
        {
          Data = entity.GPSData
        });
      if (entity.UnitsDictionary.ContainsKey((ushort) 528))
        dataExchangeEntity.ProtocolUnitEntities.Add((ProtocolUnitEntity) new DynamicDataUnitEntity()
        {
          Md5Code = entity.ClientDBCMD5Value,
          SourceData = entity.DynamicData,
          VariablesCount = entity.DBCVariableNameCount
        });
      return dataExchangeEntity;
    }

    /// <summary>
    /// Acts only on entities that carry a key-520 unit; in an interactive session it prints the
    /// first passthrough byte and a space-separated hex dump, then asks DataInteractionQueue for
    /// this terminal's interaction entity.
    /// </summary>
    public void CreateInteractionBytes(RealtimeUpEntity entity)
    {
      if (!entity.UnitsDictionary.ContainsKey((ushort) 520))
        return;
      if (Environment.UserInteractive)
      {
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.WriteLine("接收硬件发送客户端透传数据,{0}---{1}", (object) entity.PassthroughContext[0], (object) entity.PassthroughContext.ByteArray2HexString(" "));
        // Restores the console color so later output is not printed in yellow.
        Console.ResetColor();
      }
      DataInteractionQueue.Create().GetInteractionEntity(entity.TerminalCode);
    }

    public int Ver
    {
      get
      {
        return 20150130;
      }
    }

    public IBaseUdpProtocolEntityMethod ProtocolEntityMethod
    {
      get
      {
        return this.protocolEntityMethod;
      }
      set
      {
        this.protocolEntityMethod = value;
      }
    }

    /// <summary>
    /// Must be assigned before BeginWork, which calls it for every unit not decoded inline.
    /// </summary>
    public IPluginRefrectionManager PluginRefrectionManager
    {
      get
      {
        return this.pluginRefrectionManager;
      }
      set
      {
        this.pluginRefrectionManager = value;
      }
    }
  }
}
