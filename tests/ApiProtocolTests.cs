/*
 * Checks that each API protocol parse turns its entity into a frame and back without losing a
 * value. RoundTrip is the shared path. It stamps UserFlag and SEQ, gets the parse for the entity's
 * MSGSEQ from ApiFrames.Registry(), and creates and Decape's the frame. It then validates the
 * frame with CheckApi, looks the parse up again by the MSGSEQ read from the frame, decomposes the
 * frame, and compares JSON dumps of the original and the result. The registry test counts the
 * parse types in the protocol assembly, and checks that among this assembly's three parses sharing
 * MSGSEQ 0xFFF0 the one with the highest Ver is returned. A hand-built 0x702 frame checks that
 * query items inside an answer are skipped together with their payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorsaLin.API.Protocols;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.API.Protocols.Entitys.Controls;
using TorsaLin.API.Protocols.Entitys.FileTransfer;
using TorsaLin.API.Protocols.Entitys.ParameterQuery;
using TorsaLin.API.Protocols.Parses;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using Xunit;

namespace TorsaLin.Tests
{
    public class ApiProtocolTests
    {
        /// <summary>
        /// Creates the frame through the parse the registry holds for the entity's MSGSEQ, checks the
        /// frame's length and checksum as a receiver would, decomposes it and compares every value.
        /// </summary>
        private static void RoundTrip<T>(T entity) where T : BaseTcpProtocolEntity
        {
            // Both values are fixed before the frame is created, so the dump comparison also
            // covers the header fields. The SEQ value's bytes are 0x7D and 0x7E; 0x7E is the byte
            // that opens and closes a frame, so the header must carry it without breaking the
            // frame.
            entity.UserFlag = "api-1";
            entity.SEQ = 0x7E7D;
            // A parse missing from the registry fails here, before any bytes are built.
            ITcpParse parse = ApiFrames.Registry().GetTcpParse(entity.MSGSEQ);
            Assert.NotNull(parse);
            byte[] frame = parse.Create(entity).Decape();
            Assert.True(frame.CheckApi(), "frame length/checksum of 0x" + entity.MSGSEQ.ToString("X4"));

            // The second lookup uses the MSGSEQ stored little-endian at bytes 1 and 2 of the
            // frame, not the entity's. For example, the bytes 0x02, 0x07 read as 0x0702. A parse
            // that writes a different MSGSEQ would reach another parse, or none.
            var back = ApiFrames.Registry().GetTcpParse(BitConverter.ToUInt16(frame, 1)).Decompose(frame);
            Assert.IsType<T>(back);
            // ReceiveTime and Length are copied from the original, so those two properties drop
            // out of the comparison; every other public property must match.
            back.ReceiveTime = entity.ReceiveTime;
            back.Length = entity.Length;
            Assert.Equal(Dump(entity), Dump(back));
        }

        /// <summary>
        /// Every public property, also of the DataContract types (whose other members JSON would skip).
        /// </summary>
        private static string Dump(object value)
        {
            // With the default resolver, DataContract types serialize only their marked members,
            // so unmarked properties that the frame lost would go unnoticed.
            var settings = new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new AllPropertiesResolver() };
            return Newtonsoft.Json.JsonConvert.SerializeObject(value, settings);
        }

        private class AllPropertiesResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
            {
                // OptOut serializes every public member unless it is explicitly ignored, whatever
                // the type's own serialization attributes ask for.
                return base.CreateProperties(type, Newtonsoft.Json.MemberSerialization.OptOut);
            }
        }

        [Fact]
        public void EveryParseIsFoundByItsMsgseqAndTheHigherVerWins()
        {
            var pm = ApiFrames.Registry();
            // Every ITcpParse type in the protocol assembly is counted; adding or removing a parse
            // type changes the expected 33.
            var parses = typeof(Authentication).Assembly.GetTypes()
                .Where(t => typeof(ITcpParse).IsAssignableFrom(t)).ToList();
            Assert.Equal(33, parses.Count);
            foreach (var t in parses)
            {
                // Each parse type needs a parameterless constructor; its MSGSEQ must lead the
                // registry back to a parse of exactly this type.
                var p = (ITcpParse)Activator.CreateInstance(t);
                Assert.IsType(t, pm.GetTcpParse(p.MSGSEQ));
                // GetParse and GetTcpParse must return the same instance for a MSGSEQ.
                Assert.Same(pm.GetTcpParse(p.MSGSEQ), pm.GetParse(p.MSGSEQ));
            }
            // A MSGSEQ without a parse yields null rather than an exception.
            Assert.Null(pm.GetTcpParse(0x1234));

            // A separate manager reads only this assembly. There, TestParseBase, OlderTestParse
            // and NewerTestParse all claim 0xFFF0, with Ver 0, 1 and 2. InitFullDic runs after the
            // assembly is added, and Ver 2 is expected to win.
            var own = new PluginModulesManager();
            own.BaseAssembly.Add(typeof(ApiProtocolTests).Assembly);
            own.InitFullDic();
            Assert.IsType<NewerTestParse>(own.GetTcpParse(0xFFF0));
        }

        [Fact]
        public void HandshakeAndHeartbeatRoundTrip()
        {
            // The key mixes CJK and ASCII characters, so the string encoding and its length must
            // round trip.
            RoundTrip(new AuthenticationEntity { Key = "密钥-key", ClientType = 3 });
            RoundTrip(new HEARTBEAT());
            RoundTrip(new ClosedEntity { Data = 0x7E7D });
            RoundTrip(new ResponsedEntity { SrcSerial = 9, SrcMSGSEQ = 0x0801, Result = 5, ResponseCode = 0x0102 });
        }

        [Fact]
        public void MultiPacketHeaderRoundTrip()
        {
            // the packet fields travel whenever the multi-packet bit is set, the last packet of a series too
            RoundTrip(new ClosedEntity { Data = 1, IsMultiPacket = 1, MessageTotalLength = 3, MessageCurrentSEQ = 2 });
            // Total and current packet are both 1, the last packet of a one-packet series, yet the
            // packet fields still travel.
            RoundTrip(new ClosedEntity { Data = 1, IsMultiPacket = 1, MessageTotalLength = 1, MessageCurrentSEQ = 1 });
        }

        [Fact]
        public void RegistrationAndOnOffLineRoundTrip()
        {
            // The codes include 0x7E7E7E7E and uint.MaxValue, so every byte of a code can equal
            // the frame byte and the full range is covered.
            var codes = new List<uint> { 1, 0x7E7E7E7E, uint.MaxValue };
            RoundTrip(new TerminalRegistrationEntity { Terminal = codes });
            // The same entity type is sent under a second MSGSEQ; the parse registered for 0x805
            // must decompose back to TerminalRegistrationEntity.
            RoundTrip(new TerminalRegistrationEntity { MSGSEQ = 0x805, Terminal = codes });
            // The time carries 250 milliseconds, and the JSON dump shows fractions of a second, so
            // the frame must keep milliseconds.
            var when = new DateTime(2026, 12, 18, 10, 30, 15, 250);
            RoundTrip(new TerminalOnOffLine { TerminalCodes = codes, DataTime = when });
            RoundTrip(new TerminalOnOffLine { MSGSEQ = 0xEAAC, TerminalCodes = codes, DataTime = when });
            RoundTrip(new TerminalOnOffLineRes { TerminalCodes = codes, DataTime = when });
            RoundTrip(new TerminalOnLineStatus { TerminalCodes = codes });
            RoundTrip(new TerminalOnLineStatusRes { TerminalCodes = codes });
            RoundTrip(new TerminalNotOnLine { TerminalCode = 42, SrcMSGSEQ = 0x705 });
        }

        [Fact]
        public void ParameterQueryAndSettingWithItemsRoundTrip()
        {
            // Mixes a bare ProtocolUnitEntity, which has only an item number, with subclasses
            // carrying fields, CJK text and bytes equal to the frame markers.
            RoundTrip(new TerminalParameterQuery
            {
                TerminalCode = 1001,
                ProtocolUnitEntities = new List<ProtocolUnitEntity>
                {
                    new ProtocolUnitEntity { DATA_ITEM = 0x01 },
                    new TerminalDefaultConfigurationFile { ConfigType = 2 },
                    new TerminalStorageDirectory { SdCardFileStatringIndex = 1, SdCardFileEndingIndex = 9 },
                    new FileTerminalUpload { UploadFileName = "日志.txt", UploadFileBeginByteIndex = 10, UploadFileEndByteIndex = 20 },
                    new UDSDiagnostic { DiagnosticData = new byte[] { 0x7E, 0x7D, 0x01 } },
                }
            });

            // One list serves both the query answer and the setting, so the same item layout must
            // work under both MSGSEQs.
            var items = new List<ProtocolUnitEntity>
            {
                new TerminalFirmwareVersion { Version = "V1.2.3" },
                new TerminalServerAddress { DomainOrIP = "127.0.0.1", Port = 9000 },
                new TerminalReportingFrequency { DataUploadPeriod = 30, HeartBeatPeriod = 60 },
                new TerminalMaximumSpeed { MaxSpead = 120 },
                new TerminalDefaultConfigurationFile { ConfigType = 1, FileContent = "a=1" },
                new TerminalDormancyMode { DormancyMode = 2 },
                new TerminalSDCardMemoryFrequency { SdCarStroreageFrequency = 5 },
                new TerminalFatigueDriving { MaximumContinuousDrivingTime = 240, MinimumContinuousRestingTime = 20 },
                new TerminalAutomaticPhotographingInterval { AutomaticPhotographingInterval = 15 },
                new TerminalDestination { Coords = new List<Coordinate> { new Coordinate { Longitude = 116.5, Latitude = 39.5 } } },
                new TerminalBorderRegion { Coords = new List<Coordinate> { new Coordinate { Longitude = 120.5, Latitude = 30 }, new Coordinate { Longitude = 121, Latitude = 31.5 } }, CoordinateType = 1 },
                new TerminalSDCardCapacity { SdCardCapacity = 8000, SdCardSurplusStock = 1200 },
                new TerminalStorageDirectoryRES { SdCardExplorerCurrnetMaxCount = 10, DirectoryStartingIndex = 2, DirectoryEndingIndex = 3, FileDirectoryUnits = { new FileDirectoryUnit { FileDirectoryName = "log" }, new FileDirectoryUnit { FileDirectoryName = "数据" } } },
                new TerminalJ1939Query { ErrorCode = "SPN-100" },
                new FileTerminalUploadRes { UploadFileName = "a.bin", UploadFileMaxSize = 100, UploadFileBeginByteIndex = 4, UploadFileEndByteIndex = 6, UploadFileData = new byte[] { 0x7E, 1, 2 } },
                new UDSDiagnostic { DiagnosticData = new byte[] { 9, 8 } },
                new ICCIDQuery { ICCID = "89860012345678901234" },
                new SIMCardFlux { UsedFlux = 123456 },
                new TerminalLockCarStatus { LockStatus = 1 },
                new TerminalSDPassword { Password = "pw" },
            };
            RoundTrip(new TerminalParameterQueryRes { TerminalCode = 1002, IsSuccess = false, ProtocolUnitEntities = items });
            RoundTrip(new TerminalParameterSetting { TerminalCode = 1003, ProtocolUnitEntities = items });
            RoundTrip(new TerminalParameterSettingRes { TerminalCode = 1004, IsSuccess = true, ProtocolUnitEntities = new List<ProtocolUnitEntity> { new ProtocolUnitEntity { DATA_ITEM = 0x04 } } });

            // Summary is the parse's own description; the next check requires the query answer and
            // the setting answer to be told apart.
            Assert.Equal("终端参数查询返回", ApiFrames.Registry().GetTcpParse(0x702).Summary);
            Assert.NotEqual(ApiFrames.Registry().GetTcpParse(0x702).Summary, ApiFrames.Registry().GetTcpParse(0x703).Summary);
        }

        [Fact]
        public void QueryItemsInAnAnswerAreSkippedWithTheirPayload()
        {
            // 0x702: TerminalCode, IsSuccess, 3 items: 0x0D (two u16), 0x10 (name, begin, end), 0x04 (max speed 88)
            var body = new List<byte> { 1, 0, 0, 0, 1, 3, 0x0D, 0, 1, 0, 9, 0, 0x10, 0, 1, (byte)'a', 1, 0, 0, 0, 2, 0, 0, 0, 0x04, 0, 88 };
            // The frame starts with 0x7E, then MSGSEQ 0x0702 little-endian; the body length goes
            // in the byte at offset 4. Here the body has 27 bytes, so one byte holds it.
            var frame = new List<byte> { 0x7E, 0x02, 0x07, 0, (byte)body.Count, 0, 1, 0 };
            frame.AddRange(body);
            // The checksum is the XOR of the body bytes only; the header is left out. The closing
            // 0x7E comes after it.
            frame.Add(body.Aggregate((byte)0, (s, b) => (byte)(s ^ b)));
            frame.Add(0x7E);

            // Only the maximum-speed item may come out: items 0x0D and 0x10 are dropped, but their
            // bytes must still be consumed, or item 0x04 would be read from the wrong offset.
            var res = (TerminalParameterQueryRes)ApiFrames.Registry().GetTcpParse(0x702).Decompose(frame.ToArray());
            Assert.Equal(88, Assert.IsType<TerminalMaximumSpeed>(Assert.Single(res.ProtocolUnitEntities)).MaxSpead);
        }

        [Fact]
        public void ControlRoundTrip()
        {
            // Includes a bare item (0x03) with no fields among items that carry a time and a CJK
            // path.
            RoundTrip(new TerminalControl
            {
                TerminalCode = 2001,
                ProtocolUnitEntities = new List<ProtocolUnitEntity>
                {
                    new CheckTime { Date = new DateTime(2026, 12, 18, 8, 0, 0) },
                    new DelSdFileORDir { FileName = "/sd/日志" },
                    new ProtocolUnitEntity { DATA_ITEM = 0x03 },
                }
            });
            RoundTrip(new TerminalControlRes { TerminalCode = 2002, ProtocolUnitEntities = new List<ProtocolUnitEntity> { new ControlItemRes { DATA_ITEM = 0x0B, IsSuccess = 1 } } });
        }

        [Fact]
        public void FileTransferRoundTrip()
        {
            var block = new byte[] { 0x7E, 0x7D, 0, 0xFF, 5 };
            // The block holds 0x7E, 0x7D, 0 and 0xFF. CurrentBlockLenght is set to the block's
            // real length, so the two agree after the round trip.
            RoundTrip(new FileFirmwareUpgrade { TerminalCode = 3001, FileTotalBlock = 4, FileCurrentBlock = 2, CurrentBlockData = block, CurrentBlockLenght = (ushort)block.Length });
            RoundTrip(new FileFirmwareUpgradeRes { TerminalCode = 3001, Flag = 1, FileTotalBlock = 4, FileCurrentBlock = 2, IsSuccress = 1 });
            RoundTrip(new FileDownload { TerminalCode = 3002, FileTotalBlock = 1, FileCurrentBlock = 1, CurrentBlockData = block, CurrentBlockLenght = (ushort)block.Length, FileName = "配置.dbc" });
            RoundTrip(new FileDownloadRes { TerminalCode = 3002, Flag = 2, FileTotalBlock = 1, FileCurrentBlock = 1, IsSuccress = 0 });
            // The URL, user name and path contain CJK text, so the string lengths must be taken in
            // bytes of the encoding, not in characters.
            RoundTrip(new URLCommandEntity { TerminalCode = 3003, Type = 1, URL = "ftp://127.0.0.1/升级/a.bin", UserNamePasswordIsValid = 1, UserName = "用户", Password = "pw" });
        }

        [Fact]
        public void PassthroughSyncAndDataExchangeRoundTrip()
        {
            // The context starts with the frame byte 0x7E and also holds 0x7D, so raw payload
            // bytes equal to markers must pass.
            var context = new byte[] { 0x7E, 1, 0x7D, 2 };
            RoundTrip(new PassthroughEntity { TerminalCode = 4001, Context = context });
            RoundTrip(new PassthroughEntity { MSGSEQ = 0x708, TerminalCode = 4001, Context = context });
            // A negative flag and, two lines below, long.MaxValue check the sign and width of
            // TerminalFlag in the frame.
            RoundTrip(new QBT894Transparent { TerminalFlag = -5, Context = context });
            RoundTrip(new QBT894TransparentRes { TerminalFlag = 6, Context = context });
            RoundTrip(new CytatorTransparentEntity { TerminalFlag = long.MaxValue, Context = context });
            RoundTrip(new SyncPassthroughEntity { ToKen = 77, Context = context });
            RoundTrip(new SyncConfigEntity { TagName = "节点A", Port = 9100, IP = "127.0.0.1", SyncPointType = 2, Remark = "r" });
            RoundTrip(new SyncConfigRequestEntity { TagName = "节点B" });
            RoundTrip(new DataExchangeEntity { TerminalCode = 4002 });
        }

        [Fact]
        public void RealtimeRoundTrip()
        {
            // Nearly every field gets a distinct non-default value, so two fields swapped or
            // dropped in the frame show up as a dump mismatch. Data includes a null entry of the
            // nullable decimal array.
            RoundTrip(new RealtimeUpEntity
            {
                TerminalCode = 5001, AccelerometerX = 0.5m, AccelerometerY = -1.25m, AccelerometerZ = 9.75m, Terminal_CIR_Temp = 36.5m,
                IsGPSPosition = 1, IsCanHasData = 1, IsMainPowerExists = 1, IsSlopOver = 2, IsHypervelocity = 3, Destination = 4, IsLock = 5,
                IsVehicleHasFault = 6, LockCarEquipmentState = 7, TerminalState = 8, IsCache = 9, IsTravel = 10, IsRealtimeCoordinate = 11,
                SleepMode = 12, IsTriedDrive = 13, ChargeDischarge = 14, SDCardError = 15, CANError = 16,
                AutoID = 2026121810301525, IsHasDynamic = true, ErrorCode = "E1", GPRSSignalStrength = 25, ResetNumber = 3,
                Voltage1 = 12.5, Voltage2 = 3.75, ClientDBCMD5Value = "d41d8cd9", Latitude = 39.5m, Longitude = 116.25m, Altitude = 50.5m,
                GPSCarSpeed = 60.5m, GPSDirection = 180m, GPSMileage = 1234.5m, Switching = 0x7E, AlarmType = 2,
                AlarmBeginTime = new DateTime(2026, 12, 18, 9, 0, 0), StateParameters = 0x7D7E, TravelTime = new DateTime(2026, 12, 18, 10, 30, 15),
                DiagnosisResult = "正常", DBCVariableNameCount = 2, PassthroughVersion = 1, PassthroughSeq = 2, PassthroughMode = 3,
                PassthroughContext = new byte[] { 1, 2, 3 }, Data = new decimal?[] { 1.5m, null }, StatusData = new byte[] { 4 },
                GPSData = new byte[] { 5, 6 }, DynamicData = new byte[] { 7 }, Driverid = "D1", BaseStationid = "B1", AerialStatus = 1,
                LatitudeGPSPosition = 39.25, LongitudeGPSPosition = 116.125, TravelTimeGPSPosition = new DateTime(2026, 12, 18, 10, 0, 0),
                TotalRunningTime = 3600, RealExpand = new RealExpand(),
            });
        }
    }

    /// <summary>
    /// OlderTestParse and NewerTestParse differ only in Ver, so the registry test can see which one
    /// wins.
    /// </summary>
    public class OlderTestParse : TestParseBase
    {
        public override int Ver { get { return 1; } }
    }

    public class NewerTestParse : TestParseBase
    {
        public override int Ver { get { return 2; } }
    }

    /// <summary>
    /// Only MSGSEQ and Ver matter for the registry test. Create and Decompose return null and are
    /// never called there.
    /// </summary>
    public class TestParseBase : ITcpParse
    {
        /// <summary>
        /// All three test parses share this MSGSEQ, which the real parses don't use (the registry
        /// test finds none).
        /// </summary>
        public ushort MSGSEQ { get { return 0xFFF0; } }
        public virtual int Ver { get { return 0; } }
        public string Summary { get { return GetType().Name; } }
        public byte[] Create(BaseTcpProtocolEntity Entity) { return null; }
        public BaseTcpProtocolEntity Decompose(byte[] Message) { return null; }
    }
}
