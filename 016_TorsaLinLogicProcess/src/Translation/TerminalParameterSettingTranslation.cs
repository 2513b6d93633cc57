/*
 * Converts terminal parameter-setting messages between the API-side TCP entities and the
 * terminal-side UDP entities. In the API-to-terminal direction, GetTerminalEntity walks each API
 * protocol unit and lets the DATA_ITEM-keyed Resolve overload build the matching ParameterEntity
 * unit, stamped with Afn 4; any unit with no mapping is logged as an error and dropped. In the
 * terminal-to-API direction, TerminalParameterQueryRES passes each terminal unit to the FN-keyed
 * Resolve overload and keeps only the non-null results. The four configuration-file FN values are
 * handed on to ResolveSettingFiles, which tags each one with a ConfigType from 1 to 4; the forward
 * direction reads that ConfigType to pick the unit class again, so the two overloads and
 * ResolveSettingFiles have to be changed together. GetTorsaLinAPIEntity is not supported.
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
    /// 终端参数设置转换
    /// </summary>
    public class TerminalParameterSettingTranslation : ITranslation
    {
        /// <summary>
        /// 根据 torsalin api协议实体  转换成 终端UDP协议实体
        /// </summary>
        /// <param name="torsalinAPiProtocol"></param>
        /// <returns></returns>
        public Utilities.Protocol.BaseUdpProtocolEntity GetTerminalEntity(BaseTcpProtocolEntity torsalinAPiProtocol)
        {
            // The message always carries this class's Afn (4). When the input is not a
            // TerminalParameterSetting, this entity is returned with only Afn set: no TerminalCode
            // and no units.
            var re = new BaseUdpProtocolEntity
            {
                Afn = Afn
            };
            // The 'as' conversion yields null for any other request type instead of throwing,
            // which sends control straight to the return.
            var query = torsalinAPiProtocol as TerminalParameterSetting;
            if (query != null)
            {
                re.TerminalCode = query.TerminalCode;

                // A null unit list produces a message with a terminal code but no units added.
                if (query.ProtocolUnitEntities != null)
                {
                    foreach (var unitEntity in query.ProtocolUnitEntities)
                    {
                        // This calls the ProtocolUnitEntity overload, which switches on DATA_ITEM
                        // and stamps Afn into every unit it builds.
                        var u = this.Resolve(unitEntity,Afn);
                        if(u !=null)
                            re.Units.Add(u);
                        else
                        {
                            // A null result comes from any DATA_ITEM outside 1–11, from DATA_ITEM
                            // 1 (which has already logged an information line), or from a
                            // configuration-file unit whose ConfigType is outside 1–4. The error
                            // names the request's MSGSEQ and the unit's DATA_ITEM, and the loop
                            // carries on, so the other units are still sent.
                            LogProvider.Create().Write(EventType.ERROR, string.Format("没有找到incomAPI协议对应的转换方法" + "MSGSEQ:{0},DATA_ITEM:{1}",torsalinAPiProtocol.MSGSEQ,unitEntity.DATA_ITEM));
                        }
                    }
                }
            }
            return re;

        }

        /// <summary>
        /// 根据 终端UDP协议 转换成 torsalin api协议实体
        /// </summary>
        /// <param name="terminalEntity"></param>
        /// <param name="torsalinAPiProtocol"></param>
        public Utilities.Protocol.BaseTcpProtocolEntity GetTorsaLinAPIEntity(Utilities.Protocol.BaseUdpProtocolEntity terminalEntity, BaseTcpProtocolEntity torsalinAPiProtocol = null)
        {
            // Terminal-to-API conversion is not offered through this entry point. Every call
            // throws, and terminal replies are mapped by TerminalParameterQueryRES instead.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 终端参数查询 响应
        /// </summary>
        /// <param name="terminalEntity"></param>
        /// <returns></returns>
        public BaseTcpProtocolEntity TerminalParameterQueryRES(BaseUdpProtocolEntity terminalEntity)
        {
            // Builds the setting response that carries the terminal's code, with one API unit for
            // each terminal unit that Resolve recognises.
            var re = new TerminalParameterSettingRes
                         {
                             TerminalCode = terminalEntity.TerminalCode
                         };
            // If Units is null, ProtocolUnitEntities is never assigned. If Units is present, a
            // list is always created, so a reply whose units are all unrecognised gives an empty
            // list rather than none.
            if (terminalEntity.Units != null)
            {
                re.ProtocolUnitEntities = new List<ProtocolUnitEntity>();
                foreach (var i in terminalEntity.Units)
                {
                    ProtocolUnitEntity t = null;
                    // A unit whose FN is not in Resolve's switch comes back null and is skipped
                    // without logging, unlike the forward direction, which logs.
                    t = Resolve(i);
                    if (t != null)
                    {
                        re.ProtocolUnitEntities.Add(t);
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// 
        /// 终端参数设置终端上传参数
        /// </summary>
        public byte Afn { get { return 04; }}

        /// <summary>
        /// 解析参数转换成incom 协议，参数为终端id
        /// </summary>
        /// <param name="unitEntity"></param>
        /// <returns></returns>
        protected ProtocolUnitEntity Resolve(IUnitEntity unitEntity)
        {
            // Stays null for any FN that no case handles, and the caller then drops the unit.
            ProtocolUnitEntity re = null;
            // FN picks both the API class to build and the concrete ParameterEntity class to cast
            // to. It pairs with DATA_ITEM in the other overload as FN 2↔2, 1↔3, 257↔4, the four
            // file FNs↔5, 0x80↔6, 0x110↔7, 0x40↔8, 0x102↔9, 0x4↔10 and 0x8↔11.
            switch (unitEntity.FN)
            {
                case 2:
                    {
                        // This is a direct cast, so a unit that reports FN 2 but is of another
                        // class raises InvalidCastException and stops the whole response.
                        var entity = (ParameterEntityF2)unitEntity;
                        re = new TerminalServerAddress
                        {
                            DomainOrIP = entity.ServerDomain.Domin,
                            Port = entity.ServerDomain.Port
                        };
                        break;
                    }
                case 1:
                    {
                        var entity = (ParameterEntityF1)unitEntity;
                        // HeartBeatPeriod is widened to ushort on this side, while the DATA_ITEM
                        // overload narrows the API value to byte for the terminal.
                        re = new TerminalReportingFrequency
                        {
                            DataUploadPeriod = entity.DataUploadPeriod,
                            HeartBeatPeriod = (ushort)entity.HeartBeatPeriod
                        };
                        break;
                    }
                case 257:
                    {
                        // The cast through object compiles whatever the declared relationship
                        // between IUnitEntity and the target class is. At run time it still throws
                        // InvalidCastException when the unit is of another class.
                        var entity = (ParameterEntityF9)(object)unitEntity;
                        re = new TerminalMaximumSpeed()
                        {
                            MaxSpead = (byte)entity.MaxSpead
                        };
                        break;
                    }
                // All four configuration-file FN values share this branch. ResolveSettingFiles
                // switches on FN again to choose the file-name property and the ConfigType code.
                case  0x10: //配置文件  默认dbc
                case 0x20://配置输入矩阵文件
                case 0x104://配置文件，默认idc
                case 0x108://配置文件，默认ccf
                    {
                        re = this.ResolveSettingFiles(unitEntity);
                        break;
                    }
                case 0x80:
                    {
                        // Each case keys the cast on the FN value alone, so the unit's class has
                        // to match its FN for the mapping to succeed.
                        var entity = (ParameterEntityF8)(object)unitEntity;
                        re = new TerminalDormancyMode()
                                 {
                                     DormancyMode = entity.DormancyMode
                                 };
                        break;
                    }

                case 0x110:
                    {
                        var entity = (ParameterEntityF13)(object)unitEntity;
                        re = new TerminalSDCardMemoryFrequency()
                        {
                            SdCarStroreageFrequency = entity.SdCarStroreageFrequency
                        };
                        break;
                    }
                case 0x40:
                    {
                        var entity = (ParameterEntityF7)(object)unitEntity;
                        re = new TerminalFatigueDriving()
                                 {
                                     MaximumContinuousDrivingTime = entity.MaximumContinuousDrivingTime,
                                     MinimumContinuousRestingTime = entity.MinimumContinuousRestingTime
                                 };
                        break;
                    }
                case 0x102:
                    {
                        var entity = (ParameterEntityF10)(object)unitEntity;
                        // The API property name differs from the terminal one: CameraTimespan
                        // becomes AutomaticPhotographingInterval.
                        re = new TerminalAutomaticPhotographingInterval()
                                 {
                                     AutomaticPhotographingInterval = entity.CameraTimespan
                                 };
                        break;
                    }
                case 0x4:
                    {
                        var entity = (ParameterEntityF3)(object)unitEntity;
                        // The list is attached to the result before it is filled. Because Coords
                        // holds this same List instance, the points added below show up in the
                        // returned entity.
                        var coors = new List<TorsaLin.API.Protocols.Entitys.Coordinate>();
                        re = new TerminalDestination()
                                 {
                                     Coords = coors
                                 };
                        // Each terminal point is turned into an API Coordinate with the same
                        // longitude and latitude, keeping their order.
                        entity.Destination.ToList().ForEach(o => coors.Add(new TorsaLin.API.Protocols.Entitys.Coordinate()
                                                                               {
                                                                                   Longitude = o.Longitude,
                                                                                   Latitude = o.Latitude
                                                                               }));
                        break;
                    }
                case 0x8:
                    {
                        var entity = (ParameterEntityF4) (object) unitEntity;
                        var coors = new List<TorsaLin.API.Protocols.Entitys.Coordinate>();
                        // CoordinateType is narrowed to byte here and widened back to int in the
                        // DATA_ITEM overload.
                        re = new TerminalBorderRegion()
                                 {
                                     CoordinateType = (byte)entity.CoordinateType,
                                     Coords = coors
                                 };
                        // The same fill-after-attach pattern as the destination case; the point
                        // order is kept.
                        entity.Coords.ToList().ForEach(o=>coors.Add(new TorsaLin.API.Protocols.Entitys.Coordinate()
                                                                        {
                                                                            Longitude =  o.Longitude,
                                                                            Latitude =  o.Latitude
                                                                        }));
                        break;
                    }
            }
            return re;
        }

        /// <summary>
        /// 处理默认配置文件
        /// </summary>
        /// <param name="unitEntity"></param>
        /// <returns></returns>
        protected ProtocolUnitEntity ResolveSettingFiles(IUnitEntity unitEntity)
        {
            // Declared as the concrete file class, so every case fills the same ConfigType and
            // FileContent pair.
            TerminalDefaultConfigurationFile re = null;
            // The FN-to-ConfigType codes are 0x10→1 (DBC), 0x108→2 (CCF), 0x104→3 (IDC) and 0x20→4
            // (INK). The ConfigType switch in the DATA_ITEM overload uses the same codes in
            // reverse, so changing one side without the other sends a file name to the wrong
            // parameter class.
            switch (unitEntity.FN)
            {

                case 0x10:
                    {
                        re = new TerminalDefaultConfigurationFile()
                        {
                            ConfigType = 1,
                            FileContent = ((ParameterEntityF5)(object)unitEntity).DBCFileName
                        };
                        break;
                    }
                case  0x108:
                    {
                        re = new TerminalDefaultConfigurationFile()
                                 {
                                     ConfigType = 2,
                                     FileContent =((ParameterEntityF12)(object)unitEntity).CcfFileName
                                 };
                        break;

                    }
                case 0x104:
                    {
                        re = new TerminalDefaultConfigurationFile()
                                 {
                                     ConfigType = 3,
                                     FileContent = ((ParameterEntityF11)(object)unitEntity).IdcFileName
                                 };
                        break;

                    }
                case  0x20:
                    {
                        re = new TerminalDefaultConfigurationFile()
                                 {
                                     ConfigType = 4,
                                     FileContent = ((ParameterEntityF6)(object)unitEntity).INKFileName
                                 };
                        break;
                        
                    }
                    
                // Any other FN yields null. Resolve only forwards the four FN values above.
                default:
                    break;
            }
            return re;
        }


        /// <summary>
        /// 解析参数转换成incom 协议，参数为终端id
        /// </summary>
        /// <param name="unitEntity"></param>
        /// <param name="afn"></param>
        /// <returns></returns>
        protected IUnitEntity Resolve(ProtocolUnitEntity unitEntity,byte afn)
        {
            // Stays null for unhandled DATA_ITEM values and for DATA_ITEM 1, which the caller then
            // logs as an error and skips.
            IUnitEntity re = null ;
            // DATA_ITEM selects both the API class to cast from and the terminal class to build.
            // Every built unit receives the afn passed in, which is 4 when called from
            // GetTerminalEntity.
            switch (unitEntity.DATA_ITEM)
            {
                case 1:
                    {
                        // DATA_ITEM 1 is only logged at information level and produces no unit.
                        LogProvider.Create().Write(EventType.INFORMATION, "接收到incom.api设置终端固件版本号指令,请编写代码 转到afn 0D 状态设置中处理");
                        break;
                    }
                case 2:
                    {
                        // A direct cast: a unit whose DATA_ITEM is 2 but whose class is different
                        // throws InvalidCastException and aborts the whole GetTerminalEntity call.
                        var entity = (TerminalServerAddress)unitEntity;
                        re = new ParameterEntityF2
                        {
                            AFN = afn,
                            ServerDomain = new ServerDomain
                                               {
                                                   Domin = entity.DomainOrIP,
                                                   Port = entity.Port
                                               }
                        };
                        break;
                    }
                case 3:
                    {
                        var entity = (TerminalReportingFrequency)unitEntity;
                        // HeartBeatPeriod is narrowed to byte. In an unchecked context a value
                        // above 255 keeps only its low eight bits, so 300 reaches the terminal as
                        // 44.
                        re = new ParameterEntityF1
                                 {
                            AFN = afn,
                            DataUploadPeriod = entity.DataUploadPeriod,
                            HeartBeatPeriod = (byte) entity.HeartBeatPeriod
                        };
                        break;
                    }
                case 4:
                    {
                        var entity = (TerminalMaximumSpeed)unitEntity;
                        re = new ParameterEntityF9()
                                 {
                                     AFN = afn,
                                     MaxSpead = entity.MaxSpead
                                 };
                        break;
                    }
                case 5:
                    {
                        // One DATA_ITEM covers all four file kinds. The inner switch on ConfigType
                        // (1 DBC, 2 CCF, 3 IDC, 4 INK) picks the terminal class, matching the
                        // codes ResolveSettingFiles assigns.
                        var entity = unitEntity as TerminalDefaultConfigurationFile;
                        switch (entity.ConfigType)
                        {

                            case 1:
                                {
                                    re = new ParameterEntityF5 
                                             {
                                                 AFN = afn,
                                                 DBCFileName = entity.FileContent
                                             };
                                    break;
                                }

                            case 2:
                                {
                                    re = new ParameterEntityF12
                                             {
                                                 AFN = afn,
                                                 CcfFileName = entity.FileContent
                                             };
                                    break;
                                }
                            case 3:
                                {
                                    re = new ParameterEntityF11
                                             {
                                                 AFN = afn,
                                                 IdcFileName = entity.FileContent
                                             };
                                    break;
                                }
                            case 4:
                                {
                                    re = new ParameterEntityF6
                                             {
                                                 AFN = afn,
                                                 INKFileName = entity.FileContent
                                             };
                                    break;
                                }

                            // A ConfigType outside 1–4 leaves re null, so the caller logs the unit
                            // as unmapped.
                            default:
                                break;
                        }
                        break;
                    }
                case 6:
                    {
                        var entity = (TerminalDormancyMode)unitEntity;
                        re = new ParameterEntityF8
                                    {
                            AFN = afn,
                            DormancyMode = entity.DormancyMode
                        };
                        break;
                    }
                case 7:
                    {
                        var entity = (TerminalSDCardMemoryFrequency)unitEntity;
                        re = new ParameterEntityF13()
                                 {
                                     AFN = afn,
                                     SdCarStroreageFrequency = entity.SdCarStroreageFrequency 
                                 };
                        break;
                    }
                case 8:
                    {
                        var entity = (TerminalFatigueDriving)unitEntity;
                        re = new ParameterEntityF7
                                {
                            AFN = afn,
                            MaximumContinuousDrivingTime = entity.MaximumContinuousDrivingTime,
                            MinimumContinuousRestingTime = entity.MinimumContinuousRestingTime
                        };
                        break;
                    }
                case 9:
                    {
                        var entity = (TerminalAutomaticPhotographingInterval)unitEntity;
                        re = new ParameterEntityF10
                                    {
                            AFN = afn,
                            CameraTimespan = entity.AutomaticPhotographingInterval
                        };
                        break;
                    }
                case 10:
                    {
                        var entity = (TerminalDestination)unitEntity;
                        var d = new ParameterEntityF3
                                    {
                                        AFN = afn
                                    };
                        // When Coords is null, Destination is left unset rather than set to an
                        // empty array.
                        if (entity.Coords != null)
                        {
                            // Each API point is copied into the terminal-side Coordinate type,
                            // keeping the order, and then turned into an array.
                            var coors = new List<TorsaLin.Entities.UnitEntities.Coordinate>();
                            entity.Coords.ToList().ForEach(o => coors.Add(new TorsaLin.Entities.UnitEntities.Coordinate
                                                                              {
                                                                                  Longitude = o.Longitude,
                                                                                  Latitude = o.Latitude
                                                                              }));
                            d.Destination = coors.ToArray();
                        }
                        re = d;
                        break;
                    }
                case 11:
                    {
                        var entity = (TerminalBorderRegion)unitEntity;
                        // CoordinateType is widened from the API's byte to int. The reverse
                        // mapping narrows it back.
                        var d = new ParameterEntityF4()
                                    {
                                        AFN = afn,
                                        CoordinateType =(int) entity.CoordinateType
                                    };
                        // As with the destination case, a null coordinate list leaves the terminal
                        // Coords unset.
                        if (entity.Coords != null)
                        {
                            var coors = new List<TorsaLin.Entities.UnitEntities.Coordinate>();
                            entity.Coords.ToList().ForEach(o => coors.Add(new TorsaLin.Entities.UnitEntities.Coordinate()
                            {
                                Longitude = o.Longitude,
                                Latitude = o.Latitude
                            }));
                            d.Coords = coors.ToArray();
                        }
                        re = d;
                        break;
                    }
            }
            return re;
        }

        /// <summary>
        /// 接口版本 0 含义未定
        /// </summary>
        public int Ver { get { return 0; }}

        /// <summary>
        /// A single static text shared by every instance and exposed through Summary.
        /// </summary>
        private static string summary = "终端参数设置转换";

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
            // A fixed message sequence value. It is used in the unmapped-unit log through the
            // request's own MSGSEQ, not through this property.
            get { return 1795; }
        }
    }
}
