/*
 * Runs the core server in-process and checks it end to end over loopback sockets and the database.
 * It covers listeners opened by SocketFactory on free ports, UDP and TCP terminal frames decoded
 * and answered, records replayed to an ApiSave sync point, and API commands from a sync point
 * routed to an online terminal or answered not-on-line. It also checks alarm and DBC variable rows
 * written to the database. CoreTestSupport.Plugins registers the plugin assemblies, this one
 * included, and raises the thread pool minimum. Registering this assembly lets CoreTestsUdpProbe
 * receive AFN 5 frames and CoreTestsUrlTranslation turn the URL command into AFN 5 F1. Decoded
 * frames land in the probe's static collection, and TakeDecoded picks them out by terminal code.
 * CoreListenersFixture swaps the process-wide ports in CoreConfig before the listeners start and
 * restores them in Dispose, inside a non-parallel collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Oracle.DataAccess.Client;
using TorsaLin.API.Protocols;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Core;
using TorsaLin.Core.AlarmFault;
using TorsaLin.Core.DBCVariable;
using TorsaLin.Core.SyncInteractive;
using TorsaLin.Core.TerminalSend;
using TorsaLin.Core.TerminalSend.MappedFile;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Protocol.Manager;
using TorsaLin.Protocol.Methods;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;
using Xunit;
using RealtimeUpEntity = TorsaLin.Entities.UnitEntities.RealtimeUpEntity;

namespace TorsaLin.Tests
{
    /// <summary>
    /// Test-only logic for AFN 5 (no logic of the program takes it): records each frame UdpDataBuffer hands on decoded,
    /// with the socket and end point it came in on.
    /// </summary>
    public class CoreTestsUdpProbe : IUdpLogic
    {
        /// <summary>
        /// Static and shared by every test in the process; tests tell their frames apart by
        /// terminal code.
        /// </summary>
        public static readonly BlockingCollection<Tuple<BaseUdpProtocolEntity, Socket, EndPoint>> Decoded =
            new BlockingCollection<Tuple<BaseUdpProtocolEntity, Socket, EndPoint>>();

        /// <summary>
        /// Frames with AFN 5 are handed to this logic.
        /// </summary>
        public byte Afn { get { return 5; } }

        public int Ver { get { return 0; } }

        public string Summary { get { return "test probe"; } }

        public IBaseUdpProtocolEntityMethod ProtocolEntityMethod { get; set; }

        public IPluginRefrectionManager PluginRefrectionManager { get; set; }

        public void BeginWork(WaitUdpProcessEntity sourceEntity)
        {
            // Stores the decoded entity with the socket and end point it arrived on, so a test can
            // answer through the same socket.
            Decoded.Add(Tuple.Create(sourceEntity.ProtocolEntity, sourceEntity.Handler, sourceEntity.Point));
        }
    }

    /// <summary>
    /// Test-only translation of the API URL command (0x07D0; no translation of the program takes it) into an AFN 5 F1
    /// frame; its Afn 0xFE is used by nothing.
    /// </summary>
    public class CoreTestsUrlTranslation : ITranslation
    {
        public BaseUdpProtocolEntity GetTerminalEntity(BaseTcpProtocolEntity torsalinAPiProtocol)
        {
            // Ignores the API entity and always yields a single AFN 5 F1 unit; the sync-point test
            // checks exactly that unit at the terminal.
            var entity = new BaseUdpProtocolEntity { Afn = 5 };
            entity.Units.Add(new BaseFNEntity { AFN = 5, FN = 1 });
            return entity;
        }

        public BaseTcpProtocolEntity GetTorsaLinAPIEntity(BaseUdpProtocolEntity terminalEntity, BaseTcpProtocolEntity torsalinAPiProtocol = null)
        {
            return null;
        }

        public ushort MSGSEQ { get { return 0x07D0; } }

        public byte Afn { get { return 0xFE; } }

        public int Ver { get { return 0; } }

        public string Summary { get { return "test translation"; } }
    }

    internal static class CoreTestSupport
    {
        /// <summary>
        /// Milliseconds; used both as the socket receive timeout and as the deadline for finding a
        /// decoded frame.
        /// </summary>
        public const int Wait = 10000;

        /// <summary>
        /// The program adds the 007 methods to the registry (SrvRVCS.StartWork); the tests add their probes.
        /// </summary>
        public static void Plugins()
        {
            EnoughThreads();
            // Passes both the method assembly and this assembly, so the probe and the test
            // translation are found next to the program's methods.
            TerminalServer.Register(typeof(ParamemterQueryEntityF12Method).Assembly, typeof(CoreTests).Assembly);
        }

        /// <summary>
        /// Every buffer of the core, the data layer and the forward platform runs its loop on a pool thread for
        /// good: with the whole suite in one process, new loops would wait for the pool to grow.
        /// </summary>
        public static void EnoughThreads()
        {
            int workers, ports, maxWorkers, maxPorts;
            // Keeps the I/O completion minimum and raises only the worker minimum to at least 256,
            // capped at the maximum. For example, a minimum of 8 with a maximum of 400 becomes
            // 256; with a maximum of 200 it becomes 200.
            ThreadPool.GetMinThreads(out workers, out ports);
            ThreadPool.GetMaxThreads(out maxWorkers, out maxPorts);
            // above the maximum (200 a core under Mono) SetMinThreads changes nothing
            ThreadPool.SetMinThreads(Math.Min(Math.Max(workers, 256), maxWorkers), ports);
        }

        public static int FreePort()
        {
            // Port 0 makes the system choose a free port; the listener is stopped at once, so the
            // caller can bind that number itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static BaseUdpProtocolEntity Frame(uint terminal, byte afn, byte seq, params ushort[] fns)
        {
            // Each FN becomes one unit carrying the same AFN as the frame; with no FNs the frame
            // has no units.
            var entity = new BaseUdpProtocolEntity { TerminalCode = terminal, Afn = afn, Seq = seq };
            foreach (var fn in fns)
                entity.Units.Add(new BaseFNEntity { AFN = afn, FN = fn });
            return entity;
        }

        /// <summary>
        /// On TCP a terminal escapes 67/68/16 between the frame's head and end (67 01/02/03).
        /// </summary>
        public static byte[] TcpEscape(byte[] frame)
        {
            // The first and last bytes are left out of the escaping, so they still mark the frame.
            // For a frame of n bytes, only the n−2 inner bytes are rewritten.
            var inner = frame.Skip(1).Take(frame.Length - 2).ToArray().TcpReolacex68tox6702();
            return new[] { frame[0] }.Concat(inner).Concat(new[] { frame[frame.Length - 1] }).ToArray();
        }

        public static Tuple<BaseUdpProtocolEntity, Socket, EndPoint> TakeDecoded(uint terminal)
        {
            // The deadline is fixed once, so frames of other terminals taken along the way don't
            // extend the total wait beyond Wait.
            var deadline = DateTime.Now.AddMilliseconds(Wait);
            Tuple<BaseUdpProtocolEntity, Socket, EndPoint> item;
            // The remaining time can go below zero after a slow item, and Math.Max keeps the
            // timeout at 0. With 0, an empty collection ends the loop at once.
            while (CoreTestsUdpProbe.Decoded.TryTake(out item, Math.Max(0, (int)(deadline - DateTime.Now).TotalMilliseconds)))
            {
                // Frames of other terminals are taken out and dropped, so each test needs its own
                // terminal code.
                if (item.Item1.TerminalCode == terminal)
                    return item;
            }
            throw new TimeoutException("frame of terminal " + terminal + " not decoded");
        }
    }

    /// <summary>
    /// The listeners take their ports from the process-wide CoreConfig: while they run on free ports, nothing else
    /// runs (no parallel collection reads the shipped ports meanwhile).
    /// </summary>
    [CollectionDefinition("CoreListeners", DisableParallelization = true)]
    public class CoreListenersCollection : ICollectionFixture<CoreListenersFixture>
    {
    }

    /// <summary>
    /// Starts the listeners of SocketFactory the way the program does, from the shipped options.conf (listen-ip
    /// 127.0.0.1), on free ports, after the entity pools Init.Dowork fills; the shipped ports are put back at the end.
    /// </summary>
    public class CoreListenersFixture : IDisposable
    {
        /// <summary>
        /// The values read from the shipped options, written back in Dispose.
        /// </summary>
        private readonly int[] shippedPort;
        private readonly int shippedTcpPort;
        private readonly int shippedCPort;
        private readonly string shippedHttpUrl;

        public readonly int UdpPort;
        public readonly int TcpPort;
        public readonly int CPort;
        public readonly int HttpPort;

        public CoreListenersFixture()
        {
            // Plugins are registered before the listeners start, so the first decoded frame
            // already finds the probe.
            CoreTestSupport.Plugins();
            var options = CoreConfig.Create().OptionConfig;
            // The listeners bind the configured address, which must be loopback for the free ports
            // probed on loopback to apply.
            Assert.Equal(new[] { "127.0.0.1" }, options.IpAddress);
            UdpPort = CoreTestSupport.FreePort();
            TcpPort = CoreTestSupport.FreePort();
            CPort = CoreTestSupport.FreePort();
            HttpPort = CoreTestSupport.FreePort();
            shippedPort = options.Port;
            shippedTcpPort = options.TCPPort;
            shippedCPort = options.CPort;
            shippedHttpUrl = options.HttpUrl;
            // The ports are replaced before Start, because the listeners read them from the shared
            // OptionConfig.
            options.Port = new[] { UdpPort };
            options.TCPPort = TcpPort;
            options.CPort = CPort;
            options.HttpUrl = "http://127.0.0.1:" + HttpPort + "/";
            // the pools Init.Dowork fills before the listeners start
            UdpProcessEntityPool.Create().Init(CoreConfig.Create().MaxTerminalCount * 3);
            TcpBinaryEntityPool.Create().Init(CoreConfig.Create().TcpPoolSize);
            TcpProcessEntityPool.Create().Init(CoreConfig.Create().TcpPoolSize);
            SocketFactory.CreateInstance().Start();
        }

        public void Dispose()
        {
            // The listeners are stopped before the shipped ports return, so nothing still running
            // reads the test ports.
            SocketFactory.CreateInstance().Stop();
            var options = CoreConfig.Create().OptionConfig;
            options.Port = shippedPort;
            options.TCPPort = shippedTcpPort;
            options.CPort = shippedCPort;
            options.HttpUrl = shippedHttpUrl;
        }
    }

    [Collection("CoreListeners")]
    public class CoreTests
    {
        private readonly CoreListenersFixture fixture;

        public CoreTests(CoreListenersFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void SocketFactoryListensOnTheConfiguredPorts()
        {
            // Only the TCP-based ports can be probed by connecting; Connect throws if nothing
            // listens there.
            foreach (var port in new[] { fixture.TcpPort, fixture.CPort, fixture.HttpPort })
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    Assert.True(client.Connected, "port " + port);
                }
            }
        }

        /// <summary>
        /// UDP terminal: its frame is decoded by UdpDataBuffer and handed to the logic of its AFN; the answer
        /// TerminalSendBuffer encodes reaches the terminal's end point from the listening socket.
        /// </summary>
        [Fact]
        public void UdpTerminalFrameIsDecodedAndAnswered()
        {
            // Each test uses its own terminal code, so TakeDecoded never hands it another test's
            // frame.
            const uint terminal = 0x0C0E0001;
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                udp.Client.ReceiveTimeout = CoreTestSupport.Wait;
                // AFN 5, SEQ 3, FNs 1 and 2: the probe must receive both units in order.
                var frame = BaseUdpProtocolEntityMethod.Instance.GetBuffer(CoreTestSupport.Frame(terminal, 5, 3, 1, 2));
                udp.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, fixture.UdpPort));

                var decoded = CoreTestSupport.TakeDecoded(terminal);
                Assert.Equal(3, decoded.Item1.Seq);
                Assert.Equal(new ushort[] { 1, 2 }, decoded.Item1.Units.Select(u => u.FN));
                // The decoded socket is the server's listening UDP socket, and the end point is
                // the client's own address.
                Assert.Equal(ProtocolType.Udp, decoded.Item2.ProtocolType);
                Assert.Equal(udp.Client.LocalEndPoint, decoded.Item3);

                var entity = new TerminalEntity { TerminalCode = terminal, CurrentSocket = decoded.Item2, RemoteIpEP = decoded.Item3 };
                // The answer is an AFN 0 frame with one F1 unit, pushed with the socket and end
                // point taken from the decoded frame.
                TerminalSendBuffer.Instance.Push(CoreTestSupport.Frame(terminal, 0, 3, 1), entity, decoded.Item3, "test");

                IPEndPoint from = null;
                var answer = TerminalFrames.Decode(udp.Receive(ref from));
                // The answer must come from the listening port, which shows it went out through
                // the decoded socket.
                Assert.Equal(fixture.UdpPort, from.Port);
                Assert.Equal(terminal, answer.TerminalCode);
                Assert.Equal(0, answer.Afn);
                Assert.Equal(1, Assert.Single(answer.Units).FN);
            }
        }

        /// <summary>
        /// TCP terminal: escaped frames (two in one write, a bad one between them) come out unescaped and decoded;
        /// the answer goes back on the terminal's socket, escaped again.
        /// </summary>
        [Fact]
        public void TcpTerminalFrameIsDecodedAndAnswered()
        {
            const uint terminal = 0x0C0E0002;
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, fixture.TcpPort);
                client.ReceiveTimeout = CoreTestSupport.Wait;
                var first = BaseUdpProtocolEntityMethod.Instance.GetBuffer(CoreTestSupport.Frame(terminal, 5, 4, 1));
                // The copy differs from the first frame only in its second-to-last byte. If it
                // were accepted, the second decoded frame would carry SEQ 4 instead of 5.
                var bad = (byte[])first.Clone();
                bad[bad.Length - 2]++;
                var second = BaseUdpProtocolEntityMethod.Instance.GetBuffer(CoreTestSupport.Frame(terminal, 5, 5, 2));
                // Each frame is escaped on its own, then all three go out in one write, so the
                // server must split them itself.
                var bytes = new[] { first, bad, second }.SelectMany(CoreTestSupport.TcpEscape).ToArray();
                client.GetStream().Write(bytes, 0, bytes.Length);

                var decoded = CoreTestSupport.TakeDecoded(terminal);
                Assert.Equal(4, decoded.Item1.Seq);
                Assert.Equal(1, Assert.Single(decoded.Item1.Units).FN);
                Assert.Equal(ProtocolType.Tcp, decoded.Item2.ProtocolType);
                var next = CoreTestSupport.TakeDecoded(terminal);
                Assert.Equal(5, next.Item1.Seq);
                Assert.Equal(2, Assert.Single(next.Item1.Units).FN);

                var entity = new TerminalEntity { TerminalCode = terminal, CurrentSocket = decoded.Item2, RemoteIpEP = decoded.Item3 };
                // Pushed to the TCP socket from the first decoded frame; the answer must come back
                // escaped on this connection.
                TerminalSendBuffer.Instance.Push(CoreTestSupport.Frame(terminal, 0, 4, 1), entity, decoded.Item3);

                var received = new List<byte>();
                var chunk = new byte[1024];
                byte[] answer;
                // Reads until GetFramex6702Tox68 finds a whole frame in the bytes received so far;
                // a read of 0 bytes means the server closed the connection.
                while ((answer = received.GetFramex6702Tox68()) == null)
                {
                    int n = client.GetStream().Read(chunk, 0, chunk.Length);
                    Assert.True(n > 0, "closed");
                    received.AddRange(chunk.Take(n));
                }
                var frame = TerminalFrames.Decode(answer);
                Assert.Equal(terminal, frame.TerminalCode);
                Assert.Equal(0, frame.Afn);
                // The SEQ of the pushed frame (4) must survive the escaping and unescaping.
                Assert.Equal(4, frame.Seq);
            }
        }

        /// <summary>
        /// The forwarding to an ApiSave point: records written go to the point's file (status in the memory map) and
        /// are read back and sent to the point in order.
        /// </summary>
        [Fact]
        public void ApiSavePointGetsItsRecordsFromDisk()
        {
            // The listener acts as the sync point's remote end: the point sends over the accepted
            // socket, and the test reads on the client.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    client.ReceiveTimeout = CoreTestSupport.Wait;
                    var server = listener.AcceptSocket();
                    // A random suffix makes the tag different on every run.
                    var tag = "ApiSave test " + Guid.NewGuid().ToString("N").Substring(0, 8);
                    var point = new SyncPoint(server, tag, SyncPointType.ApiSave, default(ConnectionModel));
                    // Two records of different length, each framed by 0x7E bytes.
                    var records = new[] { new byte[] { 0x7E, 1, 2, 0x7E }, new byte[] { 0x7E, 3, 4, 5, 0x7E } };

                    var disk = new RealSendBytesToDisk();
                    foreach (var record in records)
                        disk.Write(record, point);

                    // The records must arrive whole and in the order they were written,
                    // concatenated.
                    var expected = records.SelectMany(r => r).ToArray();
                    var got = new List<byte>();
                    var chunk = new byte[256];
                    // TCP may split or merge the records, so reading continues until the expected
                    // byte count is reached.
                    while (got.Count < expected.Length)
                    {
                        int n = client.GetStream().Read(chunk, 0, chunk.Length);
                        Assert.True(n > 0, "closed");
                        got.AddRange(chunk.Take(n));
                    }
                    Assert.Equal(expected, got.ToArray());
                    // The point is marked unusable before its socket is closed.
                    point.CanUser = false;
                    server.Close();
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }

    /// <summary>
    /// API commands from a sync point, through SyncPointManager and the handler Init sets
    /// (SyncDataInteractiveSupervise.ProtocolProcess).
    /// </summary>
    [Collection("SyncPointManager")]
    public class CoreSyncInteractiveTests
    {
        private readonly SyncStatusFixture fixture;

        public CoreSyncInteractiveTests(SyncStatusFixture fixture)
        {
            this.fixture = fixture;
            CoreTestSupport.Plugins();
        }

        [Fact]
        public void ApiCommandGoesToTheOnlineTerminalOrIsAnsweredNotOnLine()
        {
            const uint offline = 0x0C0E00F1;
            const uint online = 0x0C0E00F2;
            // The handler in place is saved and restored in finally, so other tests of the
            // collection keep the manager's own handler.
            var handler = SyncPointManager.Instance.SyncProtocolHandler;
            SyncPointManager.Instance.SyncProtocolHandler = SyncDataInteractiveSupervise.Instance.ProtocolProcess;
            var reverse = new TcpListener(IPAddress.Loopback, 0);
            reverse.Start();
            try
            {
                var stream = ApiFrames.Connect(fixture, CoreTestSupport.Wait);
                var buffer = new List<byte>();
                var tag = "api-core-" + SyncStatusFixture.RunId;
                ApiFrames.Join(stream, tag, SyncPointType.TorsaLinAPI, reverse);
                // The first frame after joining must be a SyncConfigEntity.
                Assert.IsType<SyncConfigEntity>(ApiFrames.Receive(stream, buffer));

                // Nothing in the online manager carries this code, so the core answers
                // TerminalNotOnLine itself. The answer repeats the command's MSGSEQ 0x07D0, its
                // SEQ 21 and its UserFlag.
                ApiFrames.Send(stream, new URLCommandEntity { TerminalCode = offline, SEQ = 21, UserFlag = "api-1", URL = "http://127.0.0.1/" });
                var notOnLine = Assert.IsType<TerminalNotOnLine>(ApiFrames.Receive(stream, buffer));
                Assert.Equal(offline, notOnLine.TerminalCode);
                Assert.Equal(0x07D0, notOnLine.SrcMSGSEQ);
                Assert.Equal(21, notOnLine.SEQ);
                Assert.Equal("api-1", notOnLine.UserFlag);

                using (var terminalSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    terminalSocket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                    udp.Client.ReceiveTimeout = CoreTestSupport.Wait;
                    // The UDP client stands in for the terminal. Pushing an entity with a current
                    // time, the bound server socket and the client's end point makes the terminal
                    // online.
                    OnlineTerminalManager.Instance.Push(new TerminalEntity
                    {
                        TerminalCode = online,
                        LastReciveOrSendTime = DateTime.Now,
                        CurrentSocket = terminalSocket,
                        RemoteIpEP = udp.Client.LocalEndPoint
                    });
                    // The command is translated by CoreTestsUrlTranslation into an AFN 5 F1 frame
                    // and sent to the terminal's end point.
                    ApiFrames.Send(stream, new URLCommandEntity { TerminalCode = online, SEQ = 22, UserFlag = "api-2", URL = "http://127.0.0.1/" });

                    IPEndPoint from = null;
                    var frame = TerminalFrames.Decode(udp.Receive(ref from));
                    Assert.Equal(online, frame.TerminalCode);
                    Assert.Equal(5, frame.Afn);
                    Assert.Equal(1, Assert.Single(frame.Units).FN);
                    // The core keeps the command under the terminal code and the SEQ of the sent
                    // frame. The record ties the terminal's answer back to client SEQ 22 and to
                    // the sync point tagged here. Removing it leaves no pending command behind.
                    var command = Assert.Single(TerminalCmmmandManager.Instance.RemoveCommandBySEQ(online, frame.Seq));
                    Assert.Equal(22, command.ClientSEQ);
                    Assert.Equal(tag, ((SyncPoint)command.SyncPoint).TagName);
                }
            }
            finally
            {
                SyncPointManager.Instance.SyncProtocolHandler = handler;
                reverse.Stop();
            }
        }
    }

    /// <summary>
    /// What the core derives from real-time frames for the database: alarm rows (TerminalAlarmBuffer) and the DBC
    /// variable names it fetches from the terminal (VariableDBCToGetUpdates), in the database of torsalin.sql.
    /// </summary>
    public class CoreDataTests
    {
        public CoreDataTests()
        {
            CoreTestSupport.Plugins();
            // MainDatabase.Create runs in every test's constructor.
            MainDatabase.Create();
        }

        private static DataRow[] Variables(string md5)
        {
            // The MD5 is a bind parameter, and rows come ordered by SERIAL, so the last row holds
            // the highest serial.
            return MainDatabase.Rows("SELECT * FROM DBCVARIABLE WHERE MD5CODE = :MD5CODE ORDER BY SERIAL", new OracleParameter("MD5CODE", md5));
        }

        [Fact]
        public void AlarmIsOpenedAndClosedWhenTheTerminalsAlarmTypeChanges()
        {
            const uint terminal = 0x0C0E00A1;
            var begin = new DateTime(2026, 1, 2, 3, 4, 5);
            // The first two frames report alarm type 3 with the same begin time, and the second
            // must not open another row. The third reports type 0, which closes the alarm.
            TerminalAlarmBuffer.Instance.Push(new RealtimeUpEntity { TerminalCode = terminal, AlarmType = 3, AlarmBeginTime = begin, TravelTime = begin.AddSeconds(1) });
            TerminalAlarmBuffer.Instance.Push(new RealtimeUpEntity { TerminalCode = terminal, AlarmType = 3, AlarmBeginTime = begin, TravelTime = begin.AddSeconds(2) });
            TerminalAlarmBuffer.Instance.Push(new RealtimeUpEntity { TerminalCode = terminal, AlarmType = 0, TravelTime = begin.AddSeconds(3) });

            const string sql = "SELECT * FROM TERMINALALARM WHERE TERMINALCODE = :TERMINALCODE";
            // Rows are written in the background, so the test waits until ENDTIME is filled in.
            MainDatabase.WaitFor(() => MainDatabase.Rows(sql, terminal).Any(r => r["ENDTIME"] != DBNull.Value), 30);
            var row = Assert.Single(MainDatabase.Rows(sql, terminal));
            Assert.Equal(3, Convert.ToInt32(row["ALARMTYPE"]));
            Assert.Equal(begin, Convert.ToDateTime(row["BEGINTIME"]));
            // ENDTIME is the TravelTime of the frame that reported type 0: begin plus 3 seconds.
            Assert.Equal(begin.AddSeconds(3), Convert.ToDateTime(row["ENDTIME"]));
        }

        [Fact]
        public void DbcVariablesAreFetchedPageByPageAndWritten()
        {
            const uint terminal = 0x0C0E00D1;
            const int count = 25;
            // A fresh 32-hex-digit MD5 per run keeps earlier runs' variables out of the check.
            var md5 = Guid.NewGuid().ToString("N");
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                udp.Client.ReceiveTimeout = CoreTestSupport.Wait;
                var entity = new TerminalEntity { TerminalCode = terminal, CurrentSocket = socket, RemoteIpEP = udp.Client.LocalEndPoint, CurrentDBCMD5Context = md5 };
                var updates = VariableDBCToGetUpdates.Instance;
                // No variables exist yet for this MD5, so the set can't be integrated.
                Assert.False(updates.DBCVaribableIsIntegrated(md5, count));

                updates.Push(md5, terminal, entity, count, DateTime.Now);
                // 25 variables are requested in two pages, serials 1–20 and 21–25; each page is
                // answered before the next request is read.
                foreach (var page in new[] { Tuple.Create(1, 20), Tuple.Create(21, 25) })
                {
                    IPEndPoint from = null;
                    var request = udp.Receive(ref from);
                    // The request must pass Check(). The byte at 12 is 0x0A and the little-endian
                    // word at 14 is 0x0210. The 16 bytes from offset 16 are the MD5, and the bytes
                    // at 32 and 33 are the first and last serial of the page.
                    Assert.True(request.Check());
                    Assert.Equal(0x0A, request[12]);
                    Assert.Equal(0x0210, BitConverter.ToUInt16(request, 14));
                    Assert.Equal(md5, BitConverter.ToString(request, 16, 16).Replace("-", string.Empty).ToLower());
                    Assert.Equal(page.Item1, request[32]);
                    Assert.Equal(page.Item2, request[33]);
                    // the terminal's answer, as the 016 query logic hands it on
                    updates.RequestParameterDBC(new ParameterEntityF21
                    {
                        VariableNames = Enumerable.Range(page.Item1, page.Item2 - page.Item1 + 1)
                            .Select(i => new CustomerVariableName { Serial = i, DataType = 7, VariableName = "变量" + i }).ToList()
                    }, entity.CurrentDBCMD5Context, entity, count);
                }
                // Both pages answered: all 25 variables are present, and the terminal's request
                // flag is cleared.
                Assert.True(updates.DBCVaribableIsIntegrated(md5, count));
                Assert.False(entity.IsCustomeVariableRequst);

                // The rows are written asynchronously; once all 25 exist, the last by SERIAL must
                // be variable 25.
                MainDatabase.WaitFor(() => Variables(md5).Length == count, 30);
                Assert.Equal("变量25", Variables(md5).Last()["VARIABLENAME"]);
            }
        }
    }
}
