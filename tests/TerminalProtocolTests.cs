/*
 * Terminal 68 frames built by hand, one test per AFN group: 004 BaseUdpProtocolEntityMethod decodes
 * them through the 007 unit Methods into the 002 unit entities, and encodes setting, query, control
 * and file units back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Protocol.Manager;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using Xunit;
using static TorsaLin.Tests.TerminalFrames;

namespace TorsaLin.Tests
{
    public class TerminalProtocolTests
    {
        /// <summary>
        /// Written little-endian, the address field reads 04 03 02 01, as the header assertion in
        /// QueryAndControlUnitsEncode shows.
        /// </summary>
        private const uint Terminal = 0x01020304;

        // under the registry lock the other classes take: an InitFullDic that meets a running one returns at once
        static TerminalProtocolTests()
        {
            // The static constructor runs once before any test of this class, so the registry is
            // filled before the first Decode or GetBuffer call.
            CoreTestSupport.Plugins();
        }

        /// <summary>A frame of the test terminal.</summary>
        private static byte[] Frame(byte c, byte afn, byte seq, params byte[][] units)
        {
            // Units follow a 14-byte header and the frame ends with checksum and 0x16, so the unit
            // bytes of any frame sit at Skip(14).Take(Length - 16). The sequence goes into the low
            // bits of 0x70 | seq, so it has to stay below 16.
            return TerminalFrames.Frame(c, Terminal, afn, seq, units);
        }

        [Fact]
        public void AuthenticationAndResponseFramesDecodeToDataLessUnits()
        {
            // C 0x41 sets Answer, and the sequence byte 0x73 comes back as Seq 3. A unit with no
            // data bytes decodes to a plain BaseFNEntity.
            var login = Decode(Frame(0x41, 0x02, 3, Unit(0x0001)));
            Assert.Equal(Terminal, login.TerminalCode);
            Assert.Equal(0x02, login.Afn);
            Assert.Equal(3, login.Seq);
            Assert.True(login.Answer);
            var unit = Assert.IsType<BaseFNEntity>(Assert.Single(login.Units));
            Assert.Equal(0x02, unit.AFN);
            Assert.Equal(1, unit.FN);

            var logout = Decode(Frame(0x41, 0x02, 4, Unit(0x0002)));
            Assert.Equal(2, Assert.Single(logout.Units).FN);

            // This is the same FN code 0x0002, but under AFN 0x00 with C 0x40. Answer is false and
            // the unit keeps AFN 0.
            var deny = Decode(Frame(0x40, 0x00, 5, Unit(0x0002)));
            Assert.False(deny.Answer);
            var denied = Assert.IsType<BaseFNEntity>(Assert.Single(deny.Units));
            Assert.Equal(0x00, denied.AFN);
            Assert.Equal(2, denied.FN);
        }

        [Fact]
        public void RealtimeFrameDecodesEveryUnit()
        {
            byte[] md5 = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            byte[] station = Enumerable.Range(0x20, 10).Select(i => (byte)i).ToArray();
            byte[] card = Enumerable.Range(0x40, 16).Select(i => (byte)i).ToArray();
            // "正常" is two characters of two GB2312 bytes each, so the F6 unit below puts the
            // length 4, as a little-endian ushort, ahead of the text.
            byte[] diagnosis = Encoding.GetEncoding("gb2312").GetBytes("正常");
            // After the 16 MD5 bytes come the variable count 2 and the value bytes, which the F21
            // unit decodes as 500 and -5.
            byte[] f21 = Cat(md5, new byte[] { 2, 0x03, 0xF4, 0x01, 0x02, 0x85 });
            byte[] frame = Frame(0x41, 0x0C, 1,
                Unit(0x0001, 0x01, 0x23),
                Unit(0x0002, 0x26, 0x12, 0x18, 0x10, 0x30, 0x45, 0x00),
                Unit(0x0004, 0x12, 0x34, 0x36, 0x50),
                Unit(0x0008, 0x45, 0x08, 0x25, 0x07, 0x03),
                Unit(0x0020, Cat(BitConverter.GetBytes((ushort)diagnosis.Length), diagnosis)),
                Unit(0x0040, 0x03, 0x26, 0x12, 0x18, 0x09, 0x15, 0x00),
                Unit(0x0101, 0x11, 0x62, 0x34, 0x56, 0x78, 0x43, 0x95, 0x41, 0x23, 0x45, 0x00, 0x52, 0x12, 0x34, 0x06, 0x05, 0x00, 0x00, 0x12, 0x34, 0x50),
                Unit(0x0102, 0x11, 0x23, 0x80, 0x50, 0x09, 0x81),
                Unit(0x0104, 0x02, 0x56),
                Unit(0x0108, 0x01, 0xAA, 0xBB, 0xCC, 0xDD),
                Unit(0x0120, 0x02),
                Unit(0x0140, station),
                Unit(0x0180, card),
                Unit(0x0202, BitConverter.GetBytes(3600UL)),
                Unit(0x0208, 0x01, 0x54, 0x01, 0x03, 0x00, 0xA1, 0xA2, 0xA3),
                Unit(0x0210, f21));

            var entity = Decode(frame);
            // Sixteen FN codes give sixteen units, and each unit takes the frame's AFN 0x0C.
            Assert.Equal(16, entity.Units.Count);
            Assert.All(entity.Units, u => Assert.Equal(0x0C, u.AFN));
            var units = entity.UnitsDictionary;

            // BCD bytes 01 23 read as 123. The F2 bytes 26 12 18 10 30 45 are BCD yy MM dd HH mm
            // ss, giving 2026-12-18 10:30:45; the trailing 00 is not part of that time.
            Assert.Equal(123, ((RealtimeUpDataEntityF1)units[0x0001]).ResetNumber);
            Assert.Equal(new DateTime(2026, 12, 18, 10, 30, 45), ((RealtimeUpDataEntityF2)units[0x0002]).TravelTime);
            var f3 = (RealtimeUpDataEntityF3)units[0x0004];
            // BCD 1234 is read as 12.34 and 3650 as 3.65, compared to six decimal places.
            Assert.Equal(12.34, f3.Voltage1, 6);
            Assert.Equal(3.65, f3.Voltage2, 6);
            var f4 = (RealtimeUpDataEntityF4)units[0x0008];
            Assert.Equal(new[] { 1, 0, 1, 2, 1, 25, 7, 1, 1, 0 },
                new[] { f4.IsGpsPosition, f4.IsCanHasData, f4.IsMainPowerExists, f4.Destination, f4.IsVehicleHasFault,
                        f4.GprsSignalStrength, f4.Switching, f4.IsTravel, f4.IsCache, f4.SdCardError });
            // StatusData keeps the five raw data bytes of the unit alongside the flags asserted
            // above.
            Assert.Equal(new byte[] { 0x45, 0x08, 0x25, 0x07, 0x03 }, f4.StatusData);
            Assert.Equal("正常", ((RealtimeUpDataEntityF6)units[0x0020]).DiagnosisResult);
            var f7 = (RealtimeUpDataEntityF7)units[0x0040];
            Assert.Equal(3, f7.AlarmType);
            Assert.Equal(new DateTime(2026, 12, 18, 9, 15, 0), f7.AlarmBeginTime);
            // an alarm without a time (all zero) still decodes, its time left unset
            var noTime = (RealtimeUpDataEntityF7)Decode(Frame(0x41, 0x0C, 2, Unit(0x0040, 0x03, 0, 0, 0, 0, 0, 0))).UnitsDictionary[0x0040];
            // Zero BCD time bytes leave AlarmBeginTime at DateTime.MinValue instead of failing the
            // decode.
            Assert.Equal(DateTime.MinValue, noTime.AlarmBeginTime);
            var f9 = (RealtimeUpDataEntityF9)units[0x0101];
            // Longitude bytes 11 62 34 56 78 give degrees 116 and minutes 23.45678, compared as
            // 116 + 23.45678 / 60. The following asserts read altitude 00 52 as 52, direction 12
            // 34 as 123.4, speed 06 05 as 60.5 and mileage 00 00 12 34 50 as 12345.0.
            Assert.Equal(116 + 23.45678 / 60, (double)f9.Longitude, 6);
            Assert.Equal(39 + 54.12345 / 60, (double)f9.Latitude, 6);
            Assert.Equal(52m, f9.Altitude);
            Assert.Equal(123.4, (double)f9.GpsDirection, 4);
            Assert.Equal(60.5, (double)f9.GpsCarSpeed, 4);
            Assert.Equal(12345.0, (double)f9.GpsMileage, 4);
            // GpsData keeps all 21 data bytes of the unit: 5 + 5 + 2 + 2 + 2 + 5.
            Assert.Equal(21, f9.GpsData.Length);
            var f10 = (RealtimeUpDataEntityF10)units[0x0102];
            // Each axis is two BCD bytes with three decimals. 11 23 gives 1.123 and 09 81 gives
            // 0.981, while 80 50 gives -0.050, with the set top bit marking the sign.
            Assert.Equal(new[] { 1.123m, -0.050m, 0.981m }, new[] { f10.AccelerometerX, f10.AccelerometerY, f10.AccelerometerZ });
            Assert.Equal(25.6, (double)((RealtimeUpDataEntityF11)units[0x0104]).TerminalCirTemp, 6);
            // The leading 01 is followed by four code bytes, which come back as uppercase hex with
            // no separators.
            Assert.Equal("AABBCCDD", ((RealtimeUpDataEntityF12)units[0x0108]).ErrorCode);
            Assert.Equal(2, ((RealtimeUpDataEntityF14)units[0x0120]).AerialStatus);
            Assert.Equal(station, ((RealtimeUpDataEntityF15)units[0x0140]).BaseStation);
            Assert.Equal(card, ((RealtimeUpDataEntityF16)units[0x0180]).ICCard);
            // The total running time is eight little-endian bytes.
            Assert.Equal(3600UL, ((RealtimeUpDataEntityF18)units[0x0202]).TotalRunningTime);
            var f20 = (RealtimeUpDataEntityF20)units[0x0208];
            // The bytes are 01 54 01 03 00 A1 A2 A3: version 1, mode 0x54, then 01, a two-byte
            // length 3 and three data bytes. The context keeps the 01 and the data but not the
            // length, which is the same layout the control F20 encoding writes below.
            Assert.Equal(1, f20.PassthroughVersion);
            Assert.Equal(0x54, f20.PassthroughMode);
            Assert.Equal(new byte[] { 0x01, 0xA1, 0xA2, 0xA3 }, f20.PassthroughContext);
            var f21Unit = (RealtimeUpDataEntityF21)units[0x0210];
            // The MD5 is rendered as uppercase hex without dashes, like BitConverter.ToString with
            // the dashes removed.
            Assert.Equal(BitConverter.ToString(md5).Replace("-", ""), f21Unit.ClientDbcmd5Value);
            Assert.Equal(2, f21Unit.DBCVariableNameCount);
            Assert.Equal(new[] { 500m, -5m }, f21Unit.Data);
            Assert.True(f21Unit.IsHasDynamic);
            // DynamicData rebuilds the unit with the one-byte count widened to two bytes, 2 then
            // 0, between the MD5 and the value bytes.
            Assert.Equal(Cat(md5, new byte[] { 2, 0 }, f21.Skip(17).ToArray()), f21Unit.DynamicData);
        }

        [Fact]
        public void ParameterQueryReplyFrameDecodes()
        {
            byte[] domain = Encoding.ASCII.GetBytes("127.0.0.1");
            byte[] ccf = Encoding.ASCII.GetBytes("a.ccf");
            byte[] dbc = Encoding.ASCII.GetBytes("x.dbc");
            byte[] iccid = Encoding.ASCII.GetBytes("89860012345678901234");
            // Strings here carry a one-byte length prefix, except the ICCID (F28), which is 20
            // bytes with no prefix. The port 9000 and the F31 numbers are little-endian ushorts,
            // and F27 is a little-endian uint.
            byte[] frame = Frame(0x40, 0x0A, 2,
                Unit(0x0001, 0x1E, 0x00, 0x3C),
                Unit(0x0002, Cat(new[] { (byte)domain.Length }, domain, BitConverter.GetBytes((ushort)9000))),
                Unit(0x0004, 0x01, 0x11, 0x63, 0x97, 0x41, 0x20, 0x43, 0x99, 0x08, 0x72, 0x30),
                Unit(0x0101, 0x01, 0x20),
                Unit(0x0108, Cat(new[] { (byte)ccf.Length }, ccf)),
                Unit(0x0110, 0x0A, 0x00),
                Unit(0x0210, Cat(new byte[] { 2, 0x00, (byte)dbc.Length }, dbc, new byte[] { 3, 3 }, Encoding.ASCII.GetBytes("rpm"))),
                Unit(0x0240, 0x03),
                Unit(0x0304, BitConverter.GetBytes(1024u)),
                Unit(0x0308, iccid),
                Unit(0x0340, Cat(BitConverter.GetBytes((ushort)2048), BitConverter.GetBytes((ushort)1000))));

            var entity = Decode(frame);
            Assert.Equal(11, entity.Units.Count);
            // every reply unit keeps the query AFN, ParameterEntityF12 included
            Assert.All(entity.Units, u => Assert.Equal(0x0A, u.AFN));
            var units = entity.UnitsDictionary;

            var f1 = (ParameterEntityF1)units[0x0001];
            Assert.Equal(30, f1.DataUploadPeriod);
            Assert.Equal(60, f1.HeartBeatPeriod);
            var f2 = (ParameterEntityF2)units[0x0002];
            Assert.Equal("127.0.0.1", f2.ServerDomain.Domin);
            Assert.Equal(9000, f2.ServerDomain.Port);
            // Each coordinate is 5 BCD bytes with three integer and seven fraction digits, so 11
            // 63 97 41 20 reads as 116.3974120.
            var f3 = Assert.Single(((ParameterEntityF3)units[0x0004]).Destination);
            Assert.Equal(116.3974120, f3.Longitude, 6);
            Assert.Equal(39.9087230, f3.Latitude, 6);
            Assert.Equal(120, ((ParameterEntityF9)units[0x0101]).MaxSpead);
            Assert.Equal("a.ccf", ((ParameterEntityF12)units[0x0108]).CcfFileName);
            Assert.Equal(10, ((ParameterEntityF13)units[0x0110]).SdCarStroreageFrequency);
            var f21 = (ParameterEntityF21)units[0x0210];
            Assert.Equal("x.dbc", f21.DBCFileName);
            // The F21 reply holds a single variable, serial 3, named "rpm".
            var variable = Assert.Single(f21.VariableNames);
            Assert.Equal(3, variable.Serial);
            Assert.Equal("rpm", variable.VariableName);
            Assert.Equal(3, ((ParameterEntityF23)units[0x0240]).LockCarStatus);
            Assert.Equal(1024u, ((ParamemterQueryEntityF27)units[0x0304]).UsedFlux);
            Assert.Equal("89860012345678901234", ((ParamemterQueryEntityF28)units[0x0308]).ICCID);
            var f31 = (ParameterEntityF31)units[0x0340];
            Assert.Equal(2048, f31.SdCardCapacity);
            Assert.Equal(1000, f31.SdCardSurplusStock);
        }

        [Fact]
        public void StatusQueryReplyFrameDecodes()
        {
            // The firmware string is eight ASCII bytes with no length prefix, and the lock status
            // is one byte.
            var entity = Decode(Frame(0x40, 0x0D, 6, Unit(0x0001, Encoding.ASCII.GetBytes("H004sFL3")), Unit(0x0002, 0x01)));
            Assert.Equal("H004sFL3", ((QueryStatusEntityF1)entity.UnitsDictionary[1]).Fireware);
            Assert.Equal(1, ((QueryStatusEntityF2)entity.UnitsDictionary[2]).HexLockStatus);
            Assert.All(entity.Units, u => Assert.Equal(0x0D, u.AFN));
        }

        [Fact]
        public void VehicleFaultFrameDecodesFaultsStatusAndKeyPress()
        {
            // PackedTime of begin (2026-12-18 08:05:03) gives 43 81 24 6B 00. The bytes come from
            // 3 | (5 & 3) << 6 = 0x43, 5 >> 2 | 8 << 4 = 0x81, 0 | 18 << 1 | 0 = 0x24 and 12 >> 2
            // | 26 << 2 = 0x6B.
            var begin = new DateTime(2026, 12, 18, 8, 5, 3);
            var end = new DateTime(2026, 12, 18, 9, 45, 59);
            // J1939 DM1 code: SPN 523000 (0x7FAF8), FMI 3, occurrence 1, source address 0x17
            byte[] code = { 0xF8, 0xFA, 0xE3, 0x01, 0x17 };
            byte[] card = Enumerable.Range(0x60, 16).Select(i => (byte)i).ToArray();
            // The F1 fault record is 1, 0x01, the begin and end times, then 5 and the five code
            // bytes. F3 is a little-endian uint, and F4 holds the key press, its time, ten
            // coordinate bytes and a 16-byte card.
            byte[] frame = Frame(0x41, 0x20, 7,
                Unit(0x0001, Cat(new byte[] { 1, 0x01 }, PackedTime(begin), PackedTime(end), new byte[] { 5 }, code)),
                Unit(0x0004, BitConverter.GetBytes(0x00010002u)),
                Unit(0x0008, Cat(new byte[] { 0x01 }, PackedTime(end),
                    new byte[] { 0x11, 0x63, 0x97, 0x41, 0x20, 0x43, 0x99, 0x08, 0x72, 0x30 }, card)));

            var entity = Decode(frame);
            Assert.Equal(3, entity.Units.Count);
            var fault = Assert.Single(((VehicleFaultEntityF1)entity.UnitsDictionary[1]).FaultEnities);
            Assert.Equal(1, fault.EventFlag);
            Assert.Equal(begin, fault.BeginTime);
            Assert.Equal(end, fault.EndlessTime);
            // In the J1939 DM1 layout, the SPN is F8 FA plus the top three bits of E3 (7), giving
            // 0x7FAF8 = 523000. The FMI is the low five bits of E3, which is 3. The next byte 0x01
            // holds occurrence count 1, and 0x17 is the source address.
            Assert.Equal(523000, fault.SPN);
            Assert.Equal(3, fault.FMI);
            Assert.Equal(0x17, fault.SA);
            Assert.Equal("F8FAE30117", fault.FaultCode);
            Assert.Equal(0x00010002u, ((VehicleFaultEntityF3)entity.UnitsDictionary[4]).Status);
            var key = (VehicleFaultEntityF4)entity.UnitsDictionary[8];
            Assert.Equal(1, key.KeyPress);
            Assert.Equal(end, key.KeyActionTime);
            Assert.Equal(116.3974120, key.Longitude, 6);
            Assert.Equal(39.9087230, key.Latitude, 6);
            // The card comes back as uppercase hex of its 16 bytes.
            Assert.Equal(BitConverter.ToString(card).Replace("-", ""), key.IcCard);
        }

        [Fact]
        public void FileTransferBlockEncodesAndReplyDecodes()
        {
            // The block is encoded as FN 01 00, then Flag and FileAttribute at one byte each.
            // Total block, current block and block length follow as little-endian ushorts, then
            // the block bytes.
            var block = new FileTransportEntityF1
            {
                Flag = 1, FileAttribute = 0, FileTotalBlock = 2, FileCurrentBlock = 1,
                CurrentBlockLenght = 3, CurrentBlockData = new byte[] { 0xA1, 0xA2, 0xA3 }
            };
            var frame = new BaseUdpProtocolEntity { TerminalCode = Terminal, Afn = 0x0F, Seq = 9 };
            frame.Units.Add(block);
            byte[] bytes = BaseUdpProtocolEntityMethod.Instance.GetBuffer(frame);
            // The encoded frame must pass the same Check that Decode asserts before it decodes.
            Assert.True(bytes.Check());
            Assert.Equal(new byte[] { 0x01, 0x00, 1, 0, 2, 0, 1, 0, 3, 0, 0xA1, 0xA2, 0xA3 }, bytes.Skip(14).Take(bytes.Length - 16).ToArray());

            // A data-less reply under AFN 0x0F decodes to FileTransportEntityF1 rather than
            // BaseFNEntity.
            var reply = Decode(Frame(0x40, 0x0F, 9, Unit(0x0001)));
            var unit = Assert.IsType<FileTransportEntityF1>(Assert.Single(reply.Units));
            Assert.Equal(0x0F, unit.AFN);
            Assert.Equal(1, unit.FN);
        }

        [Fact]
        public void SettingFrameEncodesAndDecodesBack()
        {
            var frame = new BaseUdpProtocolEntity { TerminalCode = Terminal, Afn = 0x04, Seq = 2 };
            frame.Units.Add(new ParameterEntityF1 { DataUploadPeriod = 30, HeartBeatPeriod = 60 });
            frame.Units.Add(new ParameterEntityF2 { ServerDomain = new ServerDomain { Domin = "127.0.0.1", Port = 9000 } });
            frame.Units.Add(new ParameterEntityF3 { Destination = new[] { new Coordinate { Longitude = 116.397412, Latitude = 39.908723 } } });
            frame.Units.Add(new ParameterEntityF5 { DBCFileName = "车型.dbc" });
            frame.Units.Add(new ParameterEntityF7 { MaximumContinuousDrivingTime = 240, MinimumContinuousRestingTime = 20 });
            frame.Units.Add(new ParameterEntityF9 { MaxSpead = 120 });
            frame.Units.Add(new ParameterEntityF13 { SdCarStroreageFrequency = 10 });
            // Units follow in the order they were added. F1 takes bytes 14 to 18 (FN plus three
            // data bytes), so F2 starts at 14 + 5 and spans 14 bytes (2 + 1 + 9 + 2), and F3
            // starts at 14 + 19. The port 9000 is 0x2328, hence 28 23.
            byte[] bytes = BaseUdpProtocolEntityMethod.Instance.GetBuffer(frame);
            Assert.True(bytes.Check());
            // F2: FN, length, domain, port in 2 bytes
            Assert.Equal(Cat(new byte[] { 0x02, 0x00, 9 }, Encoding.ASCII.GetBytes("127.0.0.1"), new byte[] { 0x28, 0x23 }),
                bytes.Skip(14 + 5).Take(14).ToArray());
            // F3: FN, count, longitude and latitude in 5 BCD bytes each (3 integer, 7 fraction digits)
            Assert.Equal(new byte[] { 0x04, 0x00, 1, 0x11, 0x63, 0x97, 0x41, 0x20, 0x03, 0x99, 0x08, 0x72, 0x30 },
                bytes.Skip(14 + 19).Take(13).ToArray());

            // Decoding the encoder's own bytes gives back the seven units in the frame, and the
            // Chinese DBC file name survives the round trip.
            var back = Decode(bytes);
            Assert.Equal(7, back.Units.Count);
            Assert.All(back.Units, u => Assert.Equal(0x04, u.AFN));
            var units = back.UnitsDictionary;
            Assert.Equal(30, ((ParameterEntityF1)units[0x0001]).DataUploadPeriod);
            Assert.Equal(60, ((ParameterEntityF1)units[0x0001]).HeartBeatPeriod);
            Assert.Equal("127.0.0.1", ((ParameterEntityF2)units[0x0002]).ServerDomain.Domin);
            Assert.Equal(9000, ((ParameterEntityF2)units[0x0002]).ServerDomain.Port);
            // Key 0x0010 is group 0, bit 4, so it is F5.
            Assert.Equal("车型.dbc", ((ParameterEntityF5)units[0x0010]).DBCFileName);
            Assert.Equal(240, ((ParameterEntityF7)units[0x0040]).MaximumContinuousDrivingTime);
            Assert.Equal(20, ((ParameterEntityF7)units[0x0040]).MinimumContinuousRestingTime);
            Assert.Equal(120, ((ParameterEntityF9)units[0x0101]).MaxSpead);
            Assert.Equal(10, ((ParameterEntityF13)units[0x0110]).SdCarStroreageFrequency);
        }

        [Fact]
        public void QueryAndControlUnitsEncode()
        {
            var query = new BaseUdpProtocolEntity { TerminalCode = Terminal, Afn = 0x0A, Seq = 3 };
            // With AFN 0x0A this unit encodes as only its FN 01 00, with none of the three data
            // bytes it writes in the AFN 0x04 setting frame.
            query.Units.Add(new ParameterEntityF1 { AFN = 0x0A });
            query.Units.Add(new ParameterEntityF32 { AFN = 0x0A, SdCardExplorerCurrentMinCount = 1, SdCardExplorerMaxCount = 20 });
            query.Units.Add(new ParamemterQueryEntityF29 { UDSDiagnosis = new byte[] { 0x22, 0xF1 } });
            byte[] q = BaseUdpProtocolEntityMethod.Instance.GetBuffer(query);
            Assert.True(q.Check());
            // The encoder writes C 0x43, the address 04 03 02 01, 00, AFN 0x0A and 0x70 | 3 =
            // 0x73. Both length copies are Length - 8, with a zero high byte because the frame is
            // short.
            Assert.Equal(new byte[] { 0x68, (byte)(q.Length - 8), 0, (byte)(q.Length - 8), 0, 0x68, 0x43, 0x04, 0x03, 0x02, 0x01, 0x00, 0x0A, 0x73 },
                q.Take(14).ToArray());
            // F32 is 80 03 (group 3, bit 7) followed by two little-endian ushorts, 1 and 20. F29
            // is 10 03 (group 3, bit 4) followed by a two-byte length 2 and the UDS bytes 22 F1.
            Assert.Equal(new byte[] { 0x01, 0x00, 0x80, 0x03, 1, 0, 20, 0, 0x10, 0x03, 2, 0, 0x22, 0xF1 },
                q.Skip(14).Take(q.Length - 16).ToArray());

            var control = new BaseUdpProtocolEntity { TerminalCode = Terminal, Afn = 0x05, Seq = 4 };
            // A bare BaseFNEntity encodes as the FN 01 00 alone.
            control.Units.Add(new BaseFNEntity { AFN = 0x05, FN = 1 });
            var clock = new ControlEntityF8();
            control.Units.Add(clock);
            control.Units.Add(new ControlEntityF31 { FileOrDirectory = "log" });
            control.Units.Add(new ControlEntityF20 { PassthroughVersion = 1, PassthroughByte = new byte[] { 0x01, 0xB1, 0xB2 } });
            byte[] c = BaseUdpProtocolEntityMethod.Instance.GetBuffer(control);
            Assert.True(c.Check());
            // The expected clock bytes come from this instance's CurrentTime, read after encoding,
            // so the check takes no clock reading of its own.
            DateTime t = clock.CurrentTime;
            // Shifts bind looser than / and %, so this is (v / 10) << 4 | v % 10; for example, 26
            // gives 0x26.
            Func<int, byte> bcd = v => (byte)(v / 10 << 4 | v % 10);
            // F8 (80 00) writes seven bytes: BCD yy MM dd HH mm ss and a 0. F31 (40 03) writes a
            // one-byte length and "log". F20 (08 02) writes version 1, mode 0x54 though none was
            // set, the first PassthroughByte, the length 2 of the rest, then B1 B2.
            Assert.Equal(Cat(new byte[] { 0x01, 0x00, 0x80, 0x00 },
                    new[] { bcd(t.Year % 100), bcd(t.Month), bcd(t.Day), bcd(t.Hour), bcd(t.Minute), bcd(t.Second), (byte)0 },
                    new byte[] { 0x40, 0x03, 3 }, Encoding.ASCII.GetBytes("log"),
                    new byte[] { 0x08, 0x02, 1, 0x54, 0x01, 2, 0, 0xB1, 0xB2 }),
                c.Skip(14).Take(c.Length - 16).ToArray());
        }
    }
}
