/*
 * Translates terminal parameter queries in both directions between API-side TCP entities and
 * terminal-side UDP unit entities. GetTerminalEntity takes a TerminalParameterQuery request and
 * maps each requested ProtocolUnitEntity by its DATA_ITEM to an IUnitEntity. Most of these carry
 * only the Afn, and a few also carry request arguments. GetTorsaLinAPIEntity goes the other way:
 * it maps each unit of a terminal reply by its FN code, and for FN 1 also by its runtime type, to
 * a response ProtocolUnitEntity collected in a TerminalParameterQueryRes. Configuration files of
 * four kinds share the single TerminalDefaultConfigurationFile type in both directions and are
 * told apart by ConfigType 1 to 4. The class holds no mutable state; Afn, Ver, Summary and MSGSEQ
 * are constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.API.Protocols.Entitys.ParameterQuery;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using torsaLin.Logs;

namespace TorsaLin.Logic.Process.Translation
{
     /// <summary>
     /// Implements ITranslation for the parameter-query message; the request and reply directions
     /// use separate Resolve overloads, chosen by argument type.
     /// </summary>
     public class TerminalParameterQueryTranslation:ITranslation
    {
         /// <summary>
         /// Builds the terminal-bound entity from an API request; units that cannot be translated
         /// are logged and dropped instead of failing the whole request.
         /// </summary>
         public BaseUdpProtocolEntity GetTerminalEntity(BaseTcpProtocolEntity torsalinAPiProtocol)
         {
             // Afn is set before the type check, so a request that is not a TerminalParameterQuery
             // still comes back with Afn 0x0A and nothing else set by this method.
             BaseUdpProtocolEntity udpProtocol = new BaseUdpProtocolEntity()
                                                     {
                                                         Afn =Afn
                                                     };

             var protocol = torsalinAPiProtocol as TerminalParameterQuery;
             if (protocol != null)
             {
                 udpProtocol.TerminalCode = protocol.TerminalCode;
                 // A request with no unit list yields an entity with a terminal code but no units
                 // added.
                 if (protocol .ProtocolUnitEntities !=null)
                 {
                     foreach (var torsalinApiProtocolUnitEntity in protocol.ProtocolUnitEntities)
                     {
                         // DATA_ITEM 1 is skipped here, so the 0x01 branch of
                         // Resolve(ProtocolUnitEntity, byte) is not reached from this path.
                         if (torsalinApiProtocolUnitEntity.DATA_ITEM==1)
                             continue;
                         // The same Afn value the entity carries is passed down, so every unit
                         // entity built gets the same AFN as its container.
                         var result = Resolve(torsalinApiProtocolUnitEntity,Afn);
                         if (result!=null)
                         udpProtocol.Units.Add(result);
                         else
                         {
                             // A null result means the DATA_ITEM had no matching case, or a
                             // config-file type outside 1 to 4. The log records the request's
                             // MSGSEQ and the offending DATA_ITEM so the dropped unit can be
                             // traced.
                             LogProvider.Create().Write(EventType.Error,string.Format("没有找到incomAPI协议对应的转换方法MSGSEQ:{0},DATA_ITEM:{1}",protocol.MSGSEQ, torsalinApiProtocolUnitEntity.DATA_ITEM));
                         }
                     }
                 }

             }
             return udpProtocol;
         }

         /// <summary>
         /// The result depends only on terminalEntity; the optional original request is accepted to
         /// fit the interface and is not read.
         /// </summary>
         public BaseTcpProtocolEntity GetTorsaLinAPIEntity(BaseUdpProtocolEntity terminalEntity, BaseTcpProtocolEntity torsalinAPiProtocol = null)
         {
             return TerminalParameterQueryRES(terminalEntity);
         }

         /// <summary>
         /// Builds the API reply from a terminal reply: one response unit per terminal unit whose
         /// FN has a matching case, in the terminal's order.
         /// </summary>
         public BaseTcpProtocolEntity TerminalParameterQueryRES(BaseUdpProtocolEntity terminalEntity)
         {
             TerminalParameterQueryRes torsalinApiProtocol = new TerminalParameterQueryRes();
             torsalinApiProtocol.TerminalCode = terminalEntity.TerminalCode;
             // When the terminal entity has no units, ProtocolUnitEntities is left unset here
             // rather than assigned an empty list.
             if (terminalEntity.Units != null)
             {
                 torsalinApiProtocol.ProtocolUnitEntities=new List<ProtocolUnitEntity>();
                  ProtocolUnitEntity item;
                 foreach (var v in terminalEntity.Units)
                 {
                     item = null;
                     item = Resolve(v);
                     // Units whose FN is not handled, or FN 1 units of neither expected type,
                     // resolve to null and are skipped without logging.
                     if (item!=null)
                     torsalinApiProtocol.ProtocolUnitEntities.Add(item);
                 }
             }
             return torsalinApiProtocol;
         }
         /// <summary>
         /// Constant function code stamped on every outgoing UDP entity and on each unit entity
         /// built by Resolve(ProtocolUnitEntity, byte).
         /// </summary>
         public byte Afn
         {
             get { return 0x0A; }
         }

         /// <summary>
         /// 解析对象IUnitEntity为ProtocolUnitEntity
         /// </summary>
         /// <param name="unitEntity"></param>
         /// <returns></returns>
         protected ProtocolUnitEntity Resolve(IUnitEntity  unitEntity)
         {
             ProtocolUnitEntity obj=null;

             // Each case casts to the one entity type expected for that FN; a unit of another type
             // under the same FN would throw InvalidCastException, except in case 1, which tests
             // types first.
             switch (unitEntity.FN)
             {
                 case 2:
                     // Server address is flattened from the nested ServerDomain into domain-or-IP
                     // and port fields.
                     var temp = (ParameterEntityF2)unitEntity;
                     obj = new TerminalServerAddress()
                               {
                                   DomainOrIP=temp.ServerDomain.Domin,
                                   Port=temp.ServerDomain.Port
                               };
                     break;
                 // FN 1 is shared by two reply kinds, so the runtime type picks the result.
                 // ParameterEntityF1 gives reporting frequency and QueryStatusEntityF1 gives
                 // firmware version; any other type leaves obj null.
                 case 1://终端上报频率
                     if (unitEntity is ParameterEntityF1)
                     {
                         var temp0 = (ParameterEntityF1)unitEntity;
                         // HeartBeatPeriod is narrowed to ushort for the API field.
                         obj = new TerminalReportingFrequency()
                                   {
                                       DataUploadPeriod = temp0.DataUploadPeriod,
                                       HeartBeatPeriod = (ushort)temp0.HeartBeatPeriod
                                   };

                     }
                     if (unitEntity is QueryStatusEntityF1)
                     {
                         var entity = (QueryStatusEntityF1)unitEntity;
                         obj = new TerminalFirmwareVersion()
                                   {
                                       Version=entity.Fireware
                                   };
                     }
                     break;
                 case 0x101:
                     var temp1 = (ParameterEntityF9)unitEntity;
                     // The speed value is narrowed to byte for the API field.
                     obj = new TerminalMaximumSpeed()
                               {
                                   MaxSpead =(byte)temp1.MaxSpead
                               };
                     break;
                 case 0x10:
                 case 0x20:
                 case 0x104:
                 case 0x108:
                     // All four configuration-file FNs go to ResolveSettingFiles, which returns
                     // the shared TerminalDefaultConfigurationFile with a ConfigType code.
                     obj = ResolveSettingFiles(unitEntity);
                     break;
                 case 0x80:
                     var temp2 = (ParameterEntityF8)unitEntity;
                     // Dormancy mode is copied as-is.
                     obj = new TerminalDormancyMode()
                               {
                                   DormancyMode = temp2.DormancyMode
                               };
                     break;
                 case 0x110:
                     var temp3 = (ParameterEntityF13)unitEntity;
                     // SD-card storage frequency is copied as-is.
                     obj = new TerminalSDCardMemoryFrequency()
                     {
                         SdCarStroreageFrequency = temp3.SdCarStroreageFrequency
                     };
                     break;
                 case 0x40:
                     var temp4 = (ParameterEntityF7)unitEntity;
                     // Fatigue-driving limits: both the maximum continuous driving time and the
                     // minimum rest time are copied unchanged.
                     obj = new TerminalFatigueDriving()
                               {
                                   MaximumContinuousDrivingTime = temp4.MaximumContinuousDrivingTime,
                                   MinimumContinuousRestingTime = temp4.MinimumContinuousRestingTime
                               };
                     break;
                 case 0x102:
                     var temp5 = (ParameterEntityF10)unitEntity;
                     // CameraTimespan on the terminal side maps to AutomaticPhotographingInterval
                     // on the API side.
                     obj = new TerminalAutomaticPhotographingInterval()
                               {
                                   AutomaticPhotographingInterval = temp5.CameraTimespan
                               };
                     break;
                 case 0x04://终端目的地
                     var temp6 = (ParameterEntityF3) unitEntity;
                     // Each terminal coordinate is rebuilt as an API Coordinate with the same
                     // longitude and latitude, keeping the original point order.
                     var coors = new List<API.Protocols.Entitys.Coordinate>();
                     obj = new TerminalDestination()
                               {
                                   Coords=coors
                               };
                     // ToList makes a copy so ForEach can be used on any enumerable Destination.
                     temp6.Destination.ToList().ForEach(o=>coors.Add(new API.Protocols.Entitys.Coordinate()
                                                                 {
                                                                     Longitude=o.Longitude,Latitude=o.Latitude
                                                                 }));
                     break;
                 case 0x08:
                     var temp7 = (ParameterEntityF4)unitEntity;
                     var coors1=new List<API.Protocols.Entitys.Coordinate>();
                     obj = new TerminalBorderRegion()
                               {
                                   Coords=coors1
                               };
                     // Border-region points are converted exactly like destination points, one API
                     // Coordinate per terminal coordinate, in order.
                     temp7.Coords.ToList().ForEach(o => coors1.Add(new API.Protocols.Entitys.Coordinate()
                                                         {
                                                             Longitude = o.Longitude,
                                                             Latitude = o.Latitude
                                                         }));
                     break;
                 // FN 832 is written in decimal; it equals 0x340.
                 case 832:
                     var temp8 = (ParameterEntityF31) unitEntity;
                     // Reports both total SD-card capacity and the remaining space.
                     obj = new TerminalSDCardCapacity()
                               {
                                   SdCardCapacity=temp8.SdCardCapacity,
                                   SdCardSurplusStock=temp8.SdCardSurplusStock
                               };
                     break;
                 case 0x380://sd卡目录
                     var temp9 = (ParameterEntityF32) unitEntity;
                     // Directory paging fields are re-mapped: the terminal's current minimum
                     // becomes the starting index, its current maximum the ending index, and its
                     // overall maximum count the SdCardExplorerCurrnetMaxCount.
                     var temp10 = new TerminalStorageDirectoryRES()
                                      {
                                          SdCardExplorerCurrnetMaxCount = temp9.SdCardExplorerMaxCount,
                                          DirectoryStartingIndex =temp9.SdCardExplorerCurrentMinCount,
                                          DirectoryEndingIndex=temp9.SdCardExplorerCurrnetMaxCount
                                      };
                     var dirs = temp10.FileDirectoryUnits;
                     // The directory listing arrives as one semicolon-separated string; for
                     // example "logs;data" becomes two FileDirectoryUnit entries, "logs" then
                     // "data".
                     var strings = temp9.SdCardExplorer.Split(';');
                     dirs.AddRange(strings.Select(p=>new FileDirectoryUnit()
                                                         {
                                                             FileDirectoryName=p
                                                         }));
                     obj = temp10;
                     break;
                 case 0x220:
                     var temp11 = (ParameterEntityF22) unitEntity;
                     // The J1939 error code is passed through unchanged.
                     obj = new TerminalJ1939Query()
                               {
                                   ErrorCode=temp11.J1939ErrorCode
                               };
                     break;
                 case 0x240:
                     var temp12= (ParameterEntityF23) unitEntity;
                     // The lock-car status is passed through unchanged.
                     obj = new TerminalLockCarStatus()
                               {
                                   LockStatus=temp12.LockCarStatus
                               };
                     break;
                 case 0x401:
                     var temp13 = (ParameterEntityF33) unitEntity;
                     // File-upload reply: name, maximum size, the byte range returned and that
                     // range's data are copied, so the API side can request the next range.
                     obj = new FileTerminalUploadRes()
                               {
                                   UploadFileName=temp13.UploadFileName,
                                   UploadFileMaxSize=temp13.UploadFileMaxSize,
                                   UploadFileBeginByteIndex=temp13.UploadFileBeginByteIndex,
                                   UploadFileEndByteIndex=temp13.UploadFileEndByteIndex,
                                   UploadFileData=temp13.UploadFileData
                               };
                     
                     break;
                 case 0x310:
                     var temp14 = (ParamemterQueryEntityF29) unitEntity;
                     // Raw UDS diagnostic data is passed through as DiagnosticData.
                     obj = new UDSDiagnostic()
                               {
                                   DiagnosticData=temp14.UDSDiagnosis
                               };
                     break;
                 case 0x308:
                     var temp15 = (ParamemterQueryEntityF28) unitEntity;
                     // ICCID is copied as reported.
                     obj = new ICCIDQuery()
                               {
                                   ICCID=temp15.ICCID
                               };
                     break;
                 case 0x304:
                     var temp16 = (ParamemterQueryEntityF27) unitEntity;
                     // Only the used-traffic figure is carried into the SIMCardFlux response.
                     obj = new SIMCardFlux()
                               {
                                   UsedFlux=temp16.UsedFlux
                               };
                     break;
             }


             // Null when FN matches no case, which the caller treats as "skip this unit".
             return obj;
         }

         /// <summary>
         /// 解析配置文件类型的IUnitEntity
         /// </summary>
         /// <param name="unitEntity"></param>
         /// <returns></returns>
         protected ProtocolUnitEntity ResolveSettingFiles(IUnitEntity unitEntity)
         {
             // Maps each config-file FN to ConfigType and the matching file-name field. For
             // example, FN 0x108 from ParameterEntityF12 gives ConfigType 2 with CcfFileName as
             // FileContent. Resolve(ProtocolUnitEntity, byte) uses the same numbering in reverse:
             // ConfigType 2 builds ParameterEntityF12.
             TerminalDefaultConfigurationFile obj=null;
             switch (unitEntity.FN)
             {
                 case 0x10://dbc文件
                     obj=new TerminalDefaultConfigurationFile()
                             {
                                 ConfigType=1,
                                 FileContent=((ParameterEntityF5)unitEntity).DBCFileName
                             };
                     break;
                 case 0x108://竞价配置文件
                     obj = new TerminalDefaultConfigurationFile()
                     {
                         ConfigType = 2,
                         FileContent = ((ParameterEntityF12)unitEntity).CcfFileName
                     };
                     break;
                 case 0x104://idc文件
                     obj = new TerminalDefaultConfigurationFile()
                     {
                         ConfigType = 3,
                         FileContent = ((ParameterEntityF11)unitEntity).IdcFileName
                     };
                     break;
                 case 0x20://ink文件
                     obj = new TerminalDefaultConfigurationFile()
                     {
                         ConfigType = 4,
                         FileContent = ((ParameterEntityF6)unitEntity).INKFileName
                     };
                     break;
             }
             // An FN outside the four cases returns null; Resolve only calls this for those four
             // FNs.
             return obj;
         }

         /// <summary>
         /// Builds the terminal-side query entity for one requested API unit, keyed by DATA_ITEM.
         /// The afn argument is stamped on each entity so it matches its container.
         /// </summary>
         protected IUnitEntity Resolve(ProtocolUnitEntity unitEntity,byte afn)
         {
             IUnitEntity obj = null;

             switch (unitEntity.DATA_ITEM)
             {
                 case 0x01://torsalin.api 终端固件版本查询 TerminalFirmwareVersion
                     // Only logs; obj stays null, so the caller logs a missing-translation error
                     // as well.
                     LogProvider.Create().Write(EventType.Information,"接收到incom.api查询终端固件版本号指令,请编写代码 转到afn 0D 状态查询中处理");
                     break;
                 case 0x02://第二备份IP 地址和端口
                     obj = new ParameterEntityF2()
                               {
                                   AFN=afn
                               };
                     break;
                 case 0x03://数据上报频率
                     obj = new ParameterEntityF1()
                                {
                                    AFN=afn
                                };
                     break;
                 case 0x04://最高速度
                     obj = new ParameterEntityF9()
                               {
                                   AFN=afn
                               };
                     break;
                 case 0x05://终端默认配置文件
                     // The config-file item cannot be keyed by DATA_ITEM alone, because all four
                     // file kinds share 0x05. ConfigType selects the entity, and any other value
                     // leaves obj null.
                     var o = unitEntity as TerminalDefaultConfigurationFile;
                     switch (o.ConfigType)
                     {
                         case 1://dbc
                             obj = new ParameterEntityF5()
                                       {
                                           AFN=afn
                                       };
                             break;
                         case 2://竞价文件
                             obj = new ParameterEntityF12()
                             {
                                 AFN = afn
                             };
                             break;
                         case 3://idc文件
                             obj = new ParameterEntityF11()
                             {
                                 AFN = afn
                             };
                             break;
                         case 4://ink
                             obj = new ParameterEntityF6()
                             {
                                 AFN = afn
                             };
                             break;
                     }
                     break;
                 case 0x06://终端休眠模式
                     obj = new ParameterEntityF8()
                               {
                                   AFN=afn
                               };
                     break;
                    case 0x07://sd卡存储频率
                     obj = new ParameterEntityF13()
                               {
                                   AFN = afn
                               };
                     break;
                 case 0x08://驾驶疲劳驾驶
                     obj = new ParameterEntityF7()
                               {
                                   AFN=afn
                               };
                     break;
                 case 0x09://终端自动拍照间隔
                     obj = new ParameterEntityF10()
                               {
                                   AFN=afn
                               };
                     break;
                 case 0x0A://终端目的地
                     obj = new ParameterEntityF3(){AFN=afn};
                     break;
                 case 0x0B://终端边界区域
                     obj = new ParameterEntityF4()
                               {
                                   AFN=afn
                               };
                     break;
                 case 0x0C://SD卡总容量和剩余容量
                     obj = new ParameterEntityF31()
                               {
                                   AFN=afn
                               };
                     break;
                 case 0x0D://SD卡共和目录
                     // Directory query carries its page bounds: the requested start index goes to
                     // SdCardExplorerCurrentMinCount and the end index to SdCardExplorerMaxCount.
                     var temp=unitEntity as TerminalStorageDirectory;
                     obj = new ParameterEntityF32()
                               {
                                   AFN=afn,
                                   SdCardExplorerCurrentMinCount=temp.SdCardFileStatringIndex,
                                   SdCardExplorerMaxCount=temp.SdCardFileEndingIndex
                               };
                     break;
                 case 0x0F://终端J1939
                     obj = new ParameterEntityF22()
                     {
                         AFN = afn
                     };
                     break;
                 case 0x14://终端锁车状态
                     obj=new ParameterEntityF23()
                     {
                         AFN=afn
                     };
                     break;
                 case 0x10://文件上传
                     // A unit of the wrong type under DATA_ITEM 0x10 yields null instead of
                     // throwing, so the caller logs it as untranslatable. Otherwise the file name
                     // and requested byte range are forwarded.
                     var temp2=unitEntity as FileTerminalUpload;
                     if (temp2==null)
                         obj = null;
                     else
                     obj=new ParameterEntityF33()
                     {
                         AFN=afn,
                         UploadFileName=temp2.UploadFileName,
                         UploadFileBeginByteIndex=temp2.UploadFileBeginByteIndex,
                         UploadFileEndByteIndex=temp2.UploadFileEndByteIndex
                     };
                     break;
                 case 0x11://诊断命令(自动布控)
                     // The diagnostic request forwards the caller's DiagnosticData to the terminal
                     // as UDSDiagnosis.
                     var temp4 = unitEntity as UDSDiagnostic;
                     obj = new ParamemterQueryEntityF29()
                               {
                                   AFN= afn,
                                   UDSDiagnosis=temp4.DiagnosticData
                               };
                     break;
                 case 0x12://iccid查询
                     obj = new ParamemterQueryEntityF28()
                               {
                                   AFN=afn
                               };
                     break;
                 case 0x13://SIM卡使用流量查询
                     obj = new ParamemterQueryEntityF27()
                               {
                                   AFN=afn
                               };
                     break;
             }

             // Null for any DATA_ITEM without a case, and for 0x01.
             return obj;
         }

         /// <summary>
         /// Constant version number exposed through the interface.
         /// </summary>
         public int Ver
         {
             get { return 0; }
         }

         /// <summary>
         /// Static, so all instances share one description text.
         /// </summary>
         private static string summary = "终端参数查询转换";
         public string Summary
         {
             get { return summary; }
         }

         /// <summary>
         /// Constant message sequence code that identifies this translation.
         /// </summary>
         public ushort MSGSEQ
         {
             get
             {
                 return 0x0701;
             }

         }
     }
}
