/*
 * The 016 logic of terminal frames, end to end on loopback: frames sent to a terminal UDP listener of
 * 003 (TerminalServerHelper, as SocketFactory starts one per listen-ip × port) are decoded by
 * UdpDataBuffer, handled by the 016 logic the registry holds (the 016 and 007 assemblies added as
 * SrvRVCS.StartWork adds them) and end in the database of torsalin.sql, in answers to the terminal,
 * in 0xEAAA frames to a sync point and in SMS to the stand-in gateway (stubs/SmsGateway).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Oracle.DataAccess.Client;
using SmsGateway;
using TorsaLin.API.Protocols;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Core;
using TorsaLin.Core.Module;
using TorsaLin.Core.SyncInteractive;
using TorsaLin.Core.Sockets;
using TorsaLin.DataProvider.Buffer;
using TorsaLin.DataProvider.Cache;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Logic.Process.Terminal;
using TorsaLin.Protocol.Manager;
using TorsaLin.Protocol.Methods;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;
using Xunit;
using static TorsaLin.Tests.TerminalFrames;

namespace TorsaLin.Tests
{
    /// <summary>
    /// The terminals of these tests (registered and bound to a car each), two SOS contacts, the SMS
    /// gateway stand-in on a free port (options.conf shortMessageID names its address) and a terminal
    /// UDP listener on a free port.
    /// </summary>
    public class LogicServerFixture : IDisposable
    {
        /// <summary>
        /// Each of the four registered codes gets a TERMINALBASECONFIG row, a car and a binding in
        /// the constructor. Unregistered gets none of these, so the login test expects no answer
        /// for it and no online entry. Each test uses its own code, so their rows and online state
        /// stay apart.
        /// </summary>
        public const uint LoginTerminal = 0x0A100001;
        public const uint DataTerminal = 0x0A100002;
        public const uint FaultTerminal = 0x0A100003;
        public const uint SosTerminal = 0x0A100004;
        public const uint Unregistered = 0x0A1000FF;

        /// <summary>
        /// The port TerminalServer.Start returns for the listener; Send addresses every terminal
        /// frame to this port on loopback.
        /// </summary>
        public readonly int UdpPort;
        /// <summary>
        /// Its Received list grows across all tests in the class, so the SOS test counts only the
        /// texts after the count it took before sending.
        /// </summary>
        public readonly SmsGatewayServer Sms;
        /// <summary>
        /// Started at the end of the constructor and stopped in Dispose.
        /// </summary>
        private readonly TerminalServerHelper listener = new TerminalServerHelper();

        public LogicServerFixture()
        {
            CoreTestSupport.EnoughThreads();
            // The logic assemblies are registered before any database or listener work, and so
            // before the first frame can arrive.
            TerminalServer.Register(typeof(TerminalLogin).Assembly, typeof(ParamemterQueryEntityF12Method).Assembly);

            // The schema is created and seeded before the terminal and contact caches load, so
            // both caches read these rows.
            MainDatabase.Create();
            using (var connection = new OracleConnection(CoreConfig.Create().OptionConfig.ConnectionString))
            {
                connection.Open();
                foreach (var code in new[] { LoginTerminal, DataTerminal, FaultTerminal, SosTerminal })
                {
                    // The car id comes from the terminal code. LoginTerminal gives 1 + 100 = 101,
                    // FaultTerminal gives 103 (the CARID its fault rows must carry), and
                    // SosTerminal gives 104, whose plate 沪A104 appears in the SOS text.
                    var car = code - 0x0A100000 + 100;
                    MainDatabase.Execute(connection, "INSERT INTO TERMINALBASECONFIG (TERMINALCODE, BARCODE, DBSEQ, ISBINDING, FIRMWAREVER) VALUES (:CODE, :BARCODE, 1, 1, '')",
                        new OracleParameter("CODE", (decimal)code), new OracleParameter("BARCODE", "TL" + code));
                    MainDatabase.Execute(connection, "INSERT INTO X_CAR (CARID, CARNUMBERSID) VALUES (:CARID, :CARNUMBERSID)",
                        new OracleParameter("CARID", (decimal)car), new OracleParameter("CARNUMBERSID", "沪A" + car));
                    MainDatabase.Execute(connection, "INSERT INTO X_CAR_BINDING (TERMINALCODE, CARID) VALUES (:CODE, :CARID)",
                        new OracleParameter("CODE", (decimal)code), new OracleParameter("CARID", (decimal)car));
                }
                // These two contacts are the numbers the SOS test expects one text each for.
                foreach (var phone in new[] { "13800000001", "13800000002" })
                    MainDatabase.Execute(connection, "INSERT INTO X_CONTACTS (CONTACTNAME, CONTACTPHONE) VALUES ('SOS', :PHONE)", new OracleParameter("PHONE", phone));
            }
            // Loaded only after the inserts above, so the cache holds the four bound terminals.
            BaseTerminalCache.Create().Load();
            DataCacheControler.Create().BndCarContactsCache.Load();

            // The shipped Refresh line writes real rows every 5 s and history every 60 s; 1 s keeps the tests short.
            var options = CoreConfig.Create().OptionConfig;
            options.RealBufferRefresh = 1;
            options.HistoryBufferRefresh = 1;
            // the parts of Init.Dowork these jobs use (its sync server start is the collection's)
            UdpProcessEntityPool.Create().Init(CoreConfig.Create().MaxTerminalCount * 3);
            DataBuffer.Create();
            UdpDataBuffer.Create();

            Assert.StartsWith("127.0.0.1:", options.ShortMessageID);
            Sms = new SmsGatewayServer(CoreTestSupport.FreePort());
            Sms.Start();
            options.ShortMessageID = "127.0.0.1:" + Sms.Port + options.ShortMessageID.Substring(options.ShortMessageID.IndexOf('/'));

            // Started last, after the caches, buffers and SMS address are ready, so no frame is
            // handled before them.
            UdpPort = TerminalServer.Start(listener);
        }

        public void Dispose()
        {
            listener.Stop();
            Sms.Stop();
        }
    }

    /// <summary>
    /// In the SyncPointManager collection: the real-time test registers a sync point through the sync server.
    /// </summary>
    [Collection("SyncPointManager")]
    public class LogicTests : IClassFixture<LogicServerFixture>
    {
        /// <summary>
        /// Milliseconds a terminal socket's Receive blocks before it throws and fails the test; it
        /// is also the connect wait for the API stream.
        /// </summary>
        private const int Wait = 10000;
        /// <summary>
        /// The travel time the real-time frame must come back with, both in the forwarded entity
        /// and in the HISTORYDATA row.
        /// </summary>
        private static readonly DateTime TravelTime = new DateTime(2026, 12, 18, 10, 30, 45);

        private readonly SyncStatusFixture sync;
        private readonly LogicServerFixture server;

        public LogicTests(SyncStatusFixture sync, LogicServerFixture server)
        {
            this.sync = sync;
            this.server = server;
        }

        #region frames
        /// <summary>A frame that asks for a confirmation (C 0x41).</summary>
        private static byte[] Frame(uint terminal, byte afn, byte seq, params byte[][] units)
        {
            // Every terminal frame in these tests uses this control byte; the caller gives the
            // code, AFN, sequence and units.
            return TerminalFrames.Frame(0x41, terminal, afn, seq, units);
        }

        /// <summary>Longitude 116.3974120, latitude 39.9087230 in the 10-byte BCD of the protocol.</summary>
        private static readonly byte[] Coordinate = { 0x11, 0x63, 0x97, 0x41, 0x20, 0x43, 0x99, 0x08, 0x72, 0x30 };
        #endregion

        /// <summary>
        /// Each test's terminal gets its own loopback socket on a port the OS chooses, so answers
        /// meant for one test don't reach another. Login stores this endpoint as the online entry's
        /// RemoteIpEP.
        /// </summary>
        private UdpClient Terminal()
        {
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            udp.Client.ReceiveTimeout = Wait;
            return udp;
        }

        private void Send(UdpClient udp, byte[] frame)
        {
            udp.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, server.UdpPort));
        }

        /// <summary>The next frame the server sends to this terminal that matches, decoded; raw bytes in <paramref name="raw"/>.</summary>
        private static BaseUdpProtocolEntity Receive(UdpClient udp, Func<byte[], bool> match, out byte[] raw)
        {
            // Loops until a frame matches and skips the others. Every frame received must pass
            // Check, so one malformed answer fails the test even if it would not have matched.
            while (true)
            {
                IPEndPoint from = null;
                raw = udp.Receive(ref from);
                Assert.True(raw.Check(), "bad frame " + raw.ToHex());
                if (match(raw))
                    return BaseUdpProtocolEntityMethod.Instance.Decompose(raw, raw.Length);
            }
        }

        private static BaseUdpProtocolEntity Confirmation(UdpClient udp, uint terminal, byte seq)
        {
            byte[] raw;
            // Answers are told apart by the byte at index 12: 0 is taken here as a confirmation,
            // and 5 in Login as the time sync.
            var answer = Receive(udp, f => f[12] == 0, out raw);
            Assert.Equal(terminal, answer.TerminalCode);
            Assert.Equal(seq, answer.Seq);
            // A confirmation echoes the request's terminal code and sequence and carries exactly
            // one unit, with FN 1.
            Assert.Equal(1, Assert.Single(answer.Units).FN);
            return answer;
        }

        /// <summary>Login (AFN 2 F1): the confirmation, then the time sync (AFN 5 F8, BCD yy MM dd HH mm ss).</summary>
        private static DateTime Login(UdpClient udp, uint terminal, byte seq, Action<UdpClient, byte[]> send)
        {
            send(udp, Frame(terminal, 0x02, seq, Unit(0x0001)));
            Confirmation(udp, terminal, seq);
            byte[] raw;
            var sync = Receive(udp, f => f[12] == 5, out raw);
            Assert.Equal(terminal, sync.TerminalCode);
            Assert.IsType<ControlEntityF8>(sync.Units[0]);
            // The time sync's BCD time is read starting at byte 16 of the raw frame.
            return BcdTime(raw, 16);
        }

        [Fact]
        public void TerminalLogsInAndOut()
        {
            const uint code = LogicServerFixture.LoginTerminal;
            using (var udp = Terminal())
            {
                // an unregistered terminal is refused: no answer comes before the registered one's
                Send(udp, Frame(LogicServerFixture.Unregistered, 0x02, 1, Unit(0x0001)));
                // Sequence 2 on the same socket. Confirmation checks the terminal code, so an
                // answer sent to the unregistered code would fail here.
                var time = Login(udp, code, 2, Send);
                // The time sync carries the server's clock, which must be within a minute of the
                // test's.
                Assert.InRange(time, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                Assert.Null(OnlineTerminalManager.Instance.Find(LogicServerFixture.Unregistered));

                var online = OnlineTerminalManager.Instance.Find(code);
                Assert.NotNull(online);
                Assert.Equal(udp.Client.LocalEndPoint, online.RemoteIpEP);
                // The login is written asynchronously as a STATUS 1 row under the session's
                // LoginGUID, so the test polls for it. The logout below must leave a STATUS 0 row
                // under the same GUID.
                MainDatabase.WaitFor(() => MainDatabase.Rows("SELECT * FROM TERMINALLOGINSTATUS WHERE TERMINALCODE = :TERMINALCODE AND STATUS = 1", code)
                    .Any(r => (string)r["GUID"] == online.LoginGUID), 20);

                // Unit F2 (0x0002) of AFN 2, with sequence 3, logs the terminal out.
                Send(udp, Frame(code, 0x02, 3, Unit(0x0002)));
                Confirmation(udp, code, 3);
                MainDatabase.WaitFor(() => MainDatabase.Rows("SELECT * FROM TERMINALLOGINSTATUS WHERE TERMINALCODE = :TERMINALCODE AND STATUS = 0", code)
                    .Any(r => (string)r["GUID"] == online.LoginGUID), 20);
            }
        }

        [Fact]
        public void RealtimeDataIsConfirmedWrittenAndForwardedToRegisteredSyncPoints()
        {
            const uint code = LogicServerFixture.DataTerminal;
            // The fixture's handler only records frames. Swapping in ProtocolProcess lets the
            // registration reach RealDataTransmissionDictionary, and the finally block puts the
            // recorded handler back for the other classes in the collection.
            var handler = SyncPointManager.Instance.SyncProtocolHandler;
            SyncPointManager.Instance.SyncProtocolHandler = SyncDataInteractiveSupervise.Instance.ProtocolProcess;
            // Given to Join as this API server's endpoint for the sync server to connect back to;
            // stopped in finally.
            var reverse = new TcpListener(IPAddress.Loopback, 0);
            reverse.Start();
            try
            {
                // an API server joins the sync server and registers the terminal for its real-time data (0x0801)
                var stream = ApiFrames.Connect(sync, Wait);
                // Shared by every Receive on this stream, so bytes read past one frame are kept
                // for the next.
                var buffer = new List<byte>();
                ApiFrames.Join(stream, "api-logic-" + SyncStatusFixture.RunId, SyncPointType.TorsaLinAPI, reverse);
                Assert.IsType<SyncConfigEntity>(ApiFrames.Receive(stream, buffer));
                var registration = new TerminalRegistrationEntity();
                registration.Terminal.Add(code);
                ApiFrames.Send(stream, registration);
                // Real-time data is forwarded only for codes in this dictionary, so the terminal
                // logs in only after the registration has landed there.
                MainDatabase.WaitFor(() => SyncDataInteractiveSupervise.Instance.RealDataTransmissionDictionary.ContainsKey(code), 5);

                using (var udp = Terminal())
                {
                    Login(udp, code, 1, Send);
                    // Sixteen bytes 1..16 go first in the 0x0210 unit.
                    byte[] md5 = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
                    Send(udp, Frame(code, 0x0C, 2,
                        Unit(0x0001, 0x01, 0x23),
                        Unit(0x0002, 0x26, 0x12, 0x18, 0x10, 0x30, 0x45, 0x00),
                        Unit(0x0004, 0x12, 0x34, 0x36, 0x50),
                        Unit(0x0008, 0x01, 0x00, 0x25, 0x00, 0x06),
                        Unit(0x0040, 0x03, 0x26, 0x12, 0x18, 0x09, 0x15, 0x00),
                        Unit(0x0101, 0x11, 0x62, 0x34, 0x56, 0x78, 0x43, 0x95, 0x41, 0x23, 0x45, 0x00, 0x52, 0x12, 0x34, 0x06, 0x05, 0x00, 0x00, 0x12, 0x34, 0x50),
                        Unit(0x0210, Cat(md5, new byte[] { 2, 0x03, 0xF4, 0x01, 0x02, 0x85 }))));
                    // The frame must be confirmed under sequence 2 before the socket closes.
                    Confirmation(udp, code, 2);
                }

                BaseTcpProtocolEntity forwarded;
                // Frames of other kinds that arrive first on the API stream are read and dropped
                // until a RealtimeUpEntity comes.
                while (!((forwarded = ApiFrames.Receive(stream, buffer)) is TorsaLin.API.Protocols.Entitys.RealtimeUpEntity))
                {
                }
                var real = (TorsaLin.API.Protocols.Entitys.RealtimeUpEntity)forwarded;
                Assert.Equal(code, real.TerminalCode);
                Assert.Equal(TravelTime, real.TravelTime);
                Assert.Equal(123, real.ResetNumber);
                // 54.12345 minutes is 0.9020575 degrees, so the expected latitude is 39.9020575,
                // compared to six places.
                Assert.Equal(39 + 54.12345 / 60, (double)real.Latitude, 6);
                Assert.Equal(new decimal?[] { 500m, -5m }, real.Data.Take(2));

                // The buffers are flushed on the 1 s refresh the fixture set, so each of the five
                // tables is polled until it holds exactly one row for this terminal.
                foreach (var table in new[] { "HISTORYDATA", "REALDATA", "REALSTATUS", "REALCOORDINATE", "TERMINALALARM" })
                    MainDatabase.WaitFor(() => MainDatabase.Rows("SELECT * FROM " + table + " WHERE TERMINALCODE = :TERMINALCODE", code).Length == 1, 20);
                var history = MainDatabase.Rows("SELECT * FROM HISTORYDATA WHERE TERMINALCODE = :TERMINALCODE", code)[0];
                Assert.Equal(TravelTime, Convert.ToDateTime(history["TRAVELTIME"]));
                // The history row keeps the same first two values that were forwarded.
                Assert.Equal(new[] { 500m, -5m }, new[] { Convert.ToDecimal(history["DATA1"]), Convert.ToDecimal(history["DATA2"]) });
                Assert.Equal(12.34m, Convert.ToDecimal(MainDatabase.Rows("SELECT * FROM REALSTATUS WHERE TERMINALCODE = :TERMINALCODE", code)[0]["VOLTAGE1"]));
                var alarm = MainDatabase.Rows("SELECT * FROM TERMINALALARM WHERE TERMINALCODE = :TERMINALCODE", code)[0];
                // The alarm unit is stored as type 3 with its own begin time, apart from the
                // travel time.
                Assert.Equal(3m, Convert.ToDecimal(alarm["ALARMTYPE"]));
                Assert.Equal(new DateTime(2026, 12, 18, 9, 15, 0), Convert.ToDateTime(alarm["BEGINTIME"]));
            }
            finally
            {
                // Restored even when an assert fails, so later tests in the collection see the
                // recording handler.
                SyncPointManager.Instance.SyncProtocolHandler = handler;
                reverse.Stop();
            }
        }

        [Fact]
        public void VehicleFaultsAreWritten()
        {
            const uint code = LogicServerFixture.FaultTerminal;
            // These two times go packed into unit F1 and must come back unchanged as BEGINTIME and
            // ENDTIME.
            var begin = new DateTime(2026, 12, 18, 8, 5, 3);
            var end = new DateTime(2026, 12, 18, 9, 45, 59);
            using (var udp = Terminal())
            {
                Login(udp, code, 1, Send);
                // J1939 DM1 code: SPN 523000, FMI 3, source address 0x17; then F3 status 1: faults ended by power loss
                Send(udp, Frame(code, 0x20, 2,
                    Unit(0x0001, Cat(new byte[] { 1, 0x01 }, PackedTime(begin), PackedTime(end), new byte[] { 5, 0xF8, 0xFA, 0xE3, 0x01, 0x17 })),
                    Unit(0x0004, BitConverter.GetBytes(1u))));
                Confirmation(udp, code, 2);
            }

            // Two rows are expected: the DM1 fault, and a second row with EVENTFLAG -1 from the F3
            // status. Ordering by EVENTFLAG DESC puts the DM1 row (flag 1) first.
            MainDatabase.WaitFor(() => MainDatabase.Rows("SELECT * FROM FAULT WHERE TERMINALCODE = :TERMINALCODE", code).Length == 2, 20);
            var faults = MainDatabase.Rows("SELECT * FROM FAULT WHERE TERMINALCODE = :TERMINALCODE ORDER BY EVENTFLAG DESC", code);
            // FAULTCODE holds the five code bytes as uppercase hex.
            Assert.Equal("F8FAE30117", faults[0]["FAULTCODE"]);
            // The columns are checked in order. SA 0x17 is 23, and CARID 103 is FaultTerminal's
            // car.
            Assert.Equal(new[] { 523000m, 3m, 23m, 1m, 103m }, new[] { "SPN", "FMI", "SA", "EVENTFLAG", "CARID" }.Select(c => Convert.ToDecimal(faults[0][c])));
            Assert.Equal(begin, Convert.ToDateTime(faults[0]["BEGINTIME"]));
            Assert.Equal(end, Convert.ToDateTime(faults[0]["ENDTIME"]));
            Assert.Equal(-1m, Convert.ToDecimal(faults[1]["EVENTFLAG"]));
        }

        [Fact]
        public void SosKeyIsWrittenAndTextedToTheContacts()
        {
            const uint code = LogicServerFixture.SosTerminal;
            var pressed = new DateTime(2026, 12, 18, 9, 45, 59);
            // Card bytes 0x60..0x6F, stored as 32 hex characters with BitConverter's dashes
            // removed.
            byte[] card = Enumerable.Range(0x60, 16).Select(i => (byte)i).ToArray();
            // Counted before sending, because the gateway's list holds texts from earlier tests.
            int before = server.Sms.Received.Count;
            using (var udp = Terminal())
            {
                Login(udp, code, 1, Send);
                // Unit F8 (0x0008) of AFN 0x20: a key byte of 1, the press time, the coordinate
                // and the card.
                Send(udp, Frame(code, 0x20, 2, Unit(0x0008, Cat(new byte[] { 0x01 }, PackedTime(pressed), Coordinate, card))));
                Confirmation(udp, code, 2);
            }

            // Waits for both the key row and at least two new texts, since the texts can land
            // after the row.
            MainDatabase.WaitFor(() => MainDatabase.Rows("SELECT * FROM PRESSKEYALARM WHERE TERMINALCODE = :TERMINALCODE", code).Length == 1
                && server.Sms.Received.Count >= before + 2, 20);
            var key = MainDatabase.Rows("SELECT * FROM PRESSKEYALARM WHERE TERMINALCODE = :TERMINALCODE", code)[0];
            Assert.Equal(1m, Convert.ToDecimal(key["BTNPRESS"]));
            Assert.Equal(pressed, Convert.ToDateTime(key["BEGINTIME"]));
            Assert.Equal(BitConverter.ToString(card).Replace("-", ""), key["JOBCARDNUMBER"]);
            // Taken from Coordinate: 39.9087230, compared to six places.
            Assert.Equal(39.908723, Convert.ToDouble(key["LATITUDE"]), 6);

            var texts = server.Sms.Received.Skip(before).ToList();
            // One text per contact. Arrival order isn't fixed, so the destinations are sorted
            // before comparing.
            Assert.Equal(new[] { "13800000001", "13800000002" }, texts.Select(m => m.Dest).OrderBy(d => d));
            Assert.All(texts, m =>
            {
                Assert.Equal("/sms", m.Path);
                Assert.Equal("TorsaLin", m.CorpId);
                // The plate comes from car 104, and the position is latitude then longitude to six
                // decimals, from Coordinate.
                Assert.Equal("SOS报警,沪A104,驾驶员未知,坐标位置(39.908723,116.397412)", m.Content);
            });
            // the day's count of texts sent, once the gateway has answered with a message id
            MainDatabase.WaitFor(() => SentToday() >= 2, 20);
        }

        private static decimal SentToday()
        {
            // Sums COUNT over every row of today's SENDTIME, so texts sent by earlier runs on the
            // same day count too; the caller therefore checks with >= 2.
            return MainDatabase.Rows("SELECT COUNT FROM X_CAR_SMSSENDCOUNT WHERE SENDTIME = :SENDTIME", new OracleParameter("SENDTIME", DateTime.Today))
                .Sum(r => Convert.ToDecimal(r[0]));
        }
    }
}
