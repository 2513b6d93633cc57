/*
 * API commands to terminals and their answers, end to end on loopback. An API server joins the sync
 * server (SyncPointManager with the handler Init sets, SyncDataInteractiveSupervise.ProtocolProcess)
 * and sends a command for a terminal logged in on a terminal UDP listener of 003; the 016 translation
 * of its MSGSEQ builds the terminal frame, TerminalCmmmandManager keeps the command, and the
 * terminal's answer comes back through the 016 logic to the API server as the reply. Also the c-port
 * API listener (ScmdListenHelper -> TcpDataBuffer -> 016 TcpLogic) and the paging of auto terminals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Oracle.DataAccess.Client;
using TorsaLin.API.Protocols;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.API.Protocols.Entitys.Controls;
using TorsaLin.API.Protocols.Entitys.FileTransfer;
using TorsaLin.API.Protocols.Entitys.ParameterQuery;
using TorsaLin.API.Protocols.Parses;
using TorsaLin.Core;
using TorsaLin.Core.Module;
using TorsaLin.Core.Sockets;
using TorsaLin.Core.SyncInteractive;
using TorsaLin.DataProvider.Cache;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Logic.Process.Terminal;
using TorsaLin.Logic.Process.UdpUnitLogic;
using TorsaLin.Protocol.Manager;
using TorsaLin.Protocol.Methods;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities;
using TorsaLin.Utilities.BaseSocket;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities.Queue;
using Xunit;
using static TorsaLin.Tests.TerminalFrames;

namespace TorsaLin.Tests
{
    /// <summary>
    /// The terminals of these tests (registered and bound in the database) and a terminal UDP listener on a free port.
    /// </summary>
    public class ApiCommandFixture : IDisposable
    {
        /// <summary>
        /// Codes 0x0A110001 to 0x0A110007 are inserted into TERMINALBASECONFIG by the constructor.
        /// Each test that logs a terminal in uses its own code, so no two tests share an online
        /// terminal.
        /// </summary>
        public const uint QueryTerminal = 0x0A110001;
        public const uint SettingTerminal = 0x0A110002;
        public const uint ControlTerminal = 0x0A110003;
        public const uint FileTerminal = 0x0A110004;
        public const uint StatusTerminal = 0x0A110005;
        public const uint OnLineTerminal = 0x0A110006;
        public const uint DbcTerminal = 0x0A110007;
        /// <summary>
        /// Offline is never inserted and never logged in. A setting sent to it is answered with
        /// TerminalNotOnLine, and the on-line status query leaves it out of its reply.
        /// </summary>
        public const uint Offline = 0x0A1100FF;

        /// <summary>
        /// The first frames of a run wait for the buffers' worker tasks to get pool threads (seconds under Mono).
        /// </summary>
        public const int Wait = 20000;

        /// <summary>
        /// The port TerminalServer.Start returned for the listener; every ApiTestTerminal of
        /// ApiCommandTests sends its frames to it on loopback.
        /// </summary>
        public readonly int UdpPort;
        private readonly TerminalServerHelper listener = new TerminalServerHelper();

        public ApiCommandFixture()
        {
            // The assemblies of TerminalLogin and ParamemterQueryEntityF12Method are registered
            // with TerminalServer before anything else in this constructor, and the listener that
            // uses them starts at its end.
            CoreTestSupport.Plugins();
            TerminalServer.Register(typeof(TerminalLogin).Assembly, typeof(ParamemterQueryEntityF12Method).Assembly);

            // The database is created before the connection is opened; the inserts below need its
            // TERMINALBASECONFIG table.
            MainDatabase.Create();
            using (var connection = new OracleConnection(CoreConfig.Create().OptionConfig.ConnectionString))
            {
                connection.Open();
                foreach (var code in new[] { QueryTerminal, SettingTerminal, ControlTerminal, FileTerminal, StatusTerminal, OnLineTerminal, DbcTerminal })
                {
                    // Each code goes in as a decimal, with the barcode "TL" plus its decimal
                    // digits: QueryTerminal 0x0A110001 gives "TL168886273". DBSEQ and ISBINDING
                    // are 1 and FIRMWAREVER is empty; FirmwareVersionIsStoredAndSentToTheApi later
                    // waits for it to become "V2.01.07".
                    MainDatabase.Execute(connection, "INSERT INTO TERMINALBASECONFIG (TERMINALCODE, BARCODE, DBSEQ, ISBINDING, FIRMWAREVER) VALUES (:CODE, :BARCODE, 1, 1, '')",
                        new OracleParameter("CODE", (decimal)code), new OracleParameter("BARCODE", "TL" + code));
                }
            }
            // Loaded only after the inserts, so the cache is filled from a table that already
            // holds the seven terminals.
            BaseTerminalCache.Create().Load();

            // the parts of Init.Dowork these jobs use (its sync server start is the collection's)
            UdpProcessEntityPool.Create().Init(CoreConfig.Create().MaxTerminalCount * 3);
            UdpDataBuffer.Create();

            // Started last, once the pool and UdpDataBuffer exist, so the listener takes no frame
            // before they are set up.
            UdpPort = TerminalServer.Start(listener);
        }

        public void Dispose()
        {
            // Only the listener is stopped here; nothing undoes the inserted rows or the cache
            // load.
            listener.Stop();
        }
    }

    /// <summary>
    /// A terminal speaking the 68 frames of the terminal protocol to the fixture's listener.
    /// </summary>
    internal sealed class ApiTestTerminal : IDisposable
    {
        /// <summary>
        /// Bound to loopback port 0, so the system picks a free port; the server's frames for this
        /// terminal are read from this endpoint.
        /// </summary>
        private readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private readonly int port;
        public readonly uint Code;

        public ApiTestTerminal(uint code, int port)
        {
            Code = code;
            this.port = port;
            // Every receive on this client, including those in Login, throws a SocketException
            // after Wait (20000 ms) with no frame, so a missing answer fails the test instead of
            // hanging it.
            udp.Client.ReceiveTimeout = ApiCommandFixture.Wait;
        }

        /// <summary>A frame of this terminal with C 0x40.</summary>
        public void Send(byte afn, byte seq, params byte[][] units)
        {
            var f = Frame(0x40, Code, afn, seq, units);
            udp.Send(f, f.Length, new IPEndPoint(IPAddress.Loopback, port));
        }

        /// <summary>The next frame of this AFN the server sends: its SEQ, and its units as sent (after the 14-byte head).</summary>
        public byte[] Receive(byte afn, out byte seq)
        {
            while (true)
            {
                IPEndPoint from = null;
                var raw = udp.Receive(ref from);
                // Each frame must pass Check and carry this terminal's code, read with
                // BitConverter from bytes 7 to 10; a frame for another code fails the test rather
                // than being skipped.
                Assert.True(raw.Check(), "bad frame " + raw.ToHex());
                Assert.Equal(Code, BitConverter.ToUInt32(raw, 7));
                // Byte 12 is the AFN: frames of another AFN are dropped, and the loop waits for
                // the next frame.
                if (raw[12] != afn)
                    continue;
                // SEQ is the low four bits of byte 13; callers send it back in their answer to
                // this frame.
                seq = (byte)(raw[13] & 0x0F);
                // The units lie between the 14-byte head and the last 2 bytes; a 30-byte frame
                // gives the 14 bytes at offsets 14 to 27.
                return raw.Skip(14).Take(raw.Length - 16).ToArray();
            }
        }

        /// <summary>First login (AFN 2 F1): the confirmation and the time sync (AFN 5), in either order.</summary>
        public void Login()
        {
            // The login is AFN 2 with SEQ 1 and the single unit F1, carrying no data.
            Send(0x02, 1, Unit(0x0001));
            // A set, so a repeated confirmation or time sync counts once; frames of any other AFN
            // are ignored until both have come.
            var answers = new HashSet<byte>();
            while (answers.Count < 2)
            {
                IPEndPoint from = null;
                var raw = udp.Receive(ref from);
                if (raw[12] == 0x00 || raw[12] == 0x05)
                    answers.Add(raw[12]);
            }
            // Once both answers have come, the login must have put this code into
            // OnlineTerminalManager.
            Assert.NotNull(OnlineTerminalManager.Instance.Find(Code));
        }

        public void Dispose()
        {
            udp.Close();
        }
    }

    /// <summary>
    /// An API server joined to the sync server (0xA000 config, 0xAA00 request answered).
    /// </summary>
    internal sealed class ApiTestPeer
    {
        private readonly NetworkStream stream;
        private readonly List<byte> buffer = new List<byte>();
        public readonly string Tag;

        public ApiTestPeer(SyncStatusFixture sync, string name)
        {
            // The name and RunId make the tag unique in the run; the registration test looks this
            // peer up by it in RealDataTransmissionDictionary.
            Tag = "api-cmd-" + name + "-" + SyncStatusFixture.RunId;
            // A listener on a free loopback port is handed to Join. It goes into sync.Peers inside
            // a Stopper, and nothing else in this class stops it.
            var reverse = new TcpListener(IPAddress.Loopback, 0);
            reverse.Start();
            sync.Peers.Add(new Stopper(reverse));
            stream = ApiFrames.Connect(sync, ApiCommandFixture.Wait);
            ApiFrames.Join(stream, Tag, SyncPointType.TorsaLinAPI, reverse);
            // The constructor returns only after the sync server's SyncConfigEntity has come, so
            // the commands a test sends follow a finished join.
            Receive<SyncConfigEntity>();
        }

        /// <summary>
        /// Wraps the reverse listener as an IDisposable for sync.Peers; disposing it stops the
        /// listener.
        /// </summary>
        private sealed class Stopper : IDisposable
        {
            private readonly TcpListener listener;

            public Stopper(TcpListener listener)
            {
                this.listener = listener;
            }

            public void Dispose()
            {
                listener.Stop();
            }
        }

        public void Send(BaseTcpProtocolEntity entity)
        {
            ApiFrames.Send(stream, entity);
        }

        /// <summary>The next frame of type T the sync server sends this API server (others, e.g. on/off-line events, are passed over).</summary>
        public T Receive<T>() where T : BaseTcpProtocolEntity
        {
            // Types must match exactly, not by inheritance. Every frame read before the match is
            // thrown away, so a later Receive for one of them will not see it.
            while (true)
            {
                // The same buffer is passed on every call for the life of the peer.
                var entity = ApiFrames.Receive(stream, buffer);
                if (entity.GetType() == typeof(T))
                    return (T)entity;
            }
        }
    }

    /// <summary>
    /// In the SyncPointManager collection: the API server of each test joins the sync server; the handler Init sets is
    /// put in place for the test and the collection's put back after it.
    /// </summary>
    [Collection("SyncPointManager")]
    public class ApiCommandTests : IClassFixture<ApiCommandFixture>, IDisposable
    {
        private readonly SyncStatusFixture sync;
        private readonly ApiCommandFixture server;
        /// <summary>
        /// The SyncProtocolHandler in place when the test starts; Dispose puts it back.
        /// </summary>
        private readonly Action<BaseTcpProtocolEntity, SyncPoint> handler;

        public ApiCommandTests(SyncStatusFixture sync, ApiCommandFixture server)
        {
            this.sync = sync;
            this.server = server;
            handler = SyncPointManager.Instance.SyncProtocolHandler;
            // xUnit builds this class anew for each test, so this swap and the restore in Dispose
            // run around every test. The SyncPointManager collection keeps its other tests from
            // running in parallel with it.
            SyncPointManager.Instance.SyncProtocolHandler = SyncDataInteractiveSupervise.Instance.ProtocolProcess;
        }

        public void Dispose()
        {
            SyncPointManager.Instance.SyncProtocolHandler = handler;
        }

        [Fact]
        public void ParameterQueryIsAnsweredWithTheTerminalsValues()
        {
            // The peer joins first, and the command is sent only after Login has confirmed that
            // the terminal is online.
            var api = new ApiTestPeer(sync, "query");
            using (var terminal = new ApiTestTerminal(ApiCommandFixture.QueryTerminal, server.UdpPort))
            {
                terminal.Login();
                api.Send(new TerminalParameterQuery
                {
                    TerminalCode = terminal.Code,
                    SEQ = 41,
                    UserFlag = "api-q",
                    ProtocolUnitEntities = new List<ProtocolUnitEntity>
                    {
                        new ProtocolUnitEntity { DATA_ITEM = 0x03 },
                        new TerminalStorageDirectory { SdCardFileStatringIndex = 1, SdCardFileEndingIndex = 2 },
                        new FileTerminalUpload { UploadFileName = "log.txt", UploadFileBeginByteIndex = 1, UploadFileEndByteIndex = 4 }
                    }
                });

                // AFN 0x0A: F1 (no data), F32 (first, last entry), F33 (name with the first block, first and last byte)
                byte seq;
                Assert.Equal(Bytes((ushort)0x0001, (ushort)0x0380, (ushort)1, (ushort)2, (ushort)0x0401, 7, "log.txt", 1u, 4u),
                    terminal.Receive(0x0A, out seq));
                // The answer reuses the server's SEQ. F1 gives periods 30 and 60; F32 gives a
                // maximum of 5 with entries 1 to 2 named a.log and b.log; F33 gives a size of 4,
                // bytes 1 to 4 and their four data bytes.
                terminal.Send(0x0A, seq,
                    Unit(0x0001, Bytes((ushort)30, 60)),
                    Unit(0x0380, Bytes((ushort)5, (ushort)1, (ushort)2, 5, "a.log", 5, "b.log")),
                    Unit(0x0401, Bytes(4u, 1u, 4u, new byte[] { 0xDE, 0xAD, 0xBE, 0xEF })));
            }

            // Read after the terminal is closed. SEQ 41 and api-q come back unchanged, and the
            // units keep the order the command listed them, each as the response entity of its
            // query.
            var reply = api.Receive<TerminalParameterQueryRes>();
            Assert.Equal(ApiCommandFixture.QueryTerminal, reply.TerminalCode);
            Assert.Equal(41, reply.SEQ);
            Assert.Equal("api-q", reply.UserFlag);
            Assert.True(reply.IsSuccess);
            Assert.Equal(3, reply.ProtocolUnitEntities.Count);
            var frequency = Assert.IsType<TerminalReportingFrequency>(reply.ProtocolUnitEntities[0]);
            Assert.Equal(new[] { 30, 60 }, new int[] { frequency.DataUploadPeriod, frequency.HeartBeatPeriod });
            var directory = Assert.IsType<TerminalStorageDirectoryRES>(reply.ProtocolUnitEntities[1]);
            Assert.Equal(new[] { 5, 1, 2 }, new int[] { directory.SdCardExplorerCurrnetMaxCount, directory.DirectoryStartingIndex, directory.DirectoryEndingIndex });
            Assert.Equal(new[] { "a.log", "b.log" }, directory.FileDirectoryUnits.Select(d => d.FileDirectoryName));
            var upload = Assert.IsType<FileTerminalUploadRes>(reply.ProtocolUnitEntities[2]);
            Assert.Equal(new[] { 4u, 1u, 4u }, new[] { upload.UploadFileMaxSize, upload.UploadFileBeginByteIndex, upload.UploadFileEndByteIndex });
            Assert.Equal(new byte[] { 0xDE, 0xAD, 0xBE, 0xEF }, upload.UploadFileData);
        }

        [Fact]
        public void DbcVariableNamesAreQueriedPageByPage()
        {
            // The MD5 bytes are 0x21 to 0x30; hex is their lower-case form as MD5CODE stores it,
            // 32 characters starting "2122232425".
            byte[] md5 = Enumerable.Range(0x21, 16).Select(i => (byte)i).ToArray();
            string hex = BitConverter.ToString(md5).Replace("-", "").ToLower();
            using (var terminal = new ApiTestTerminal(ApiCommandFixture.DbcTerminal, server.UdpPort))
            {
                terminal.Login();
                // real-time data names a DBC of 25 variables the server does not know (F21: MD5, count, 25 unsigned 8-bit values)
                terminal.Send(0x0C, 2,
                    Unit(0x0002, 0x26, 0x12, 0x18, 0x10, 0x30, 0x45, 0x00),
                    Unit(0x0210, Bytes(md5, 25, Enumerable.Range(1, 25).SelectMany(i => new byte[] { 0x01, (byte)i }).ToArray())));
                // The server asks for the 25 names in two pages, 1 to 20 and then 21 to 25. Each
                // page is answered before the next request is read.
                foreach (var page in new[] { new[] { 1, 20 }, new[] { 21, 25 } })
                {
                    // AFN 0x0A F21: MD5, first and last variable of the page
                    byte seq;
                    Assert.Equal(Bytes((ushort)0x0210, md5, page[0], page[1]), terminal.Receive(0x0A, out seq));
                    // Each name is its index, length 3 and "V" with two digits, such as 7, 3,
                    // "V07". The page answer leads with the count, which is 20 and then 5.
                    var names = Enumerable.Range(page[0], page[1] - page[0] + 1).SelectMany(i => Bytes(i, 3, "V" + i.ToString("00"))).ToArray();
                    terminal.Send(0x0A, seq, Unit(0x0210, Bytes(page[1] - page[0] + 1, names)));
                }
            }

            // The names stored for this MD5, in SERIAL order.
            Func<string[]> variables = () => MainDatabase.Rows("SELECT VARIABLENAME FROM DBCVARIABLE WHERE MD5CODE = :MD5CODE ORDER BY SERIAL",
                new OracleParameter("MD5CODE", hex)).Select(r => (string)r[0]).ToArray();
            // Storing the names sends the test no answer, so it polls until all 25 rows are there.
            MainDatabase.WaitFor(() => variables().Length == 25, 20);
            // V01 to V25 in order shows that both pages were stored, in page order.
            Assert.Equal(Enumerable.Range(1, 25).Select(i => "V" + i.ToString("00")), variables());
        }

        [Fact]
        public void ParameterSettingIsConfirmedOrTheTerminalIsNotOnLine()
        {
            var api = new ApiTestPeer(sync, "setting");
            // The same setting for any code: reporting periods 30 and 60, SEQ 42 and UserFlag
            // api-s.
            Func<uint, TerminalParameterSetting> setting = code => new TerminalParameterSetting
            {
                TerminalCode = code,
                SEQ = 42,
                UserFlag = "api-s",
                ProtocolUnitEntities = new List<ProtocolUnitEntity> { new TerminalReportingFrequency { DataUploadPeriod = 30, HeartBeatPeriod = 60 } }
            };

            // No terminal is logged in under Offline, so no frame goes out. The API gets
            // TerminalNotOnLine with SrcMSGSEQ 0x0703 and the setting's SEQ and UserFlag.
            api.Send(setting(ApiCommandFixture.Offline));
            var notOnLine = api.Receive<TerminalNotOnLine>();
            Assert.Equal(new object[] { ApiCommandFixture.Offline, (ushort)0x0703, (ushort)42, "api-s" },
                new object[] { notOnLine.TerminalCode, notOnLine.SrcMSGSEQ, notOnLine.SEQ, notOnLine.UserFlag });

            using (var terminal = new ApiTestTerminal(ApiCommandFixture.SettingTerminal, server.UdpPort))
            {
                terminal.Login();
                api.Send(setting(terminal.Code));
                byte seq;
                // The setting goes out as AFN 4, unit F1, carrying 30 and 60.
                Assert.Equal(Bytes((ushort)0x0001, (ushort)30, 60), terminal.Receive(0x04, out seq));
                // AFN 0 F1 with the same SEQ confirms the setting, giving IsSuccess true in the
                // reply; the file test shows F2 as a denial.
                terminal.Send(0x00, seq, Unit(0x0001));
            }

            var reply = api.Receive<TerminalParameterSettingRes>();
            Assert.Equal(new object[] { ApiCommandFixture.SettingTerminal, (ushort)42, "api-s", true },
                new object[] { reply.TerminalCode, reply.SEQ, reply.UserFlag, reply.IsSuccess });
        }

        [Fact]
        public void ControlIsConfirmed()
        {
            var api = new ApiTestPeer(sync, "control");
            using (var terminal = new ApiTestTerminal(ApiCommandFixture.ControlTerminal, server.UdpPort))
            {
                terminal.Login();
                // CheckTime carries the current time; the frame sent to the terminal is checked
                // against the clock, not against Date.
                api.Send(new TerminalControl
                {
                    TerminalCode = terminal.Code,
                    SEQ = 43,
                    UserFlag = "api-c",
                    ProtocolUnitEntities = new List<ProtocolUnitEntity> { new CheckTime { Date = DateTime.Now, Remark = "test" } }
                });
                // AFN 5 F8: the time (BCD yy MM dd HH mm ss, 0)
                byte seq;
                var units = terminal.Receive(0x05, out seq);
                // The first two unit bytes are F8 (0x0080).
                Assert.Equal(Bytes((ushort)0x0080), units.Take(2));
                // BcdTime reads the time after those two bytes; a minute either way allows for the
                // time between sending and checking.
                Assert.InRange(BcdTime(units, 2), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                // A confirmation with AFN 0 F1 gives IsSuccess 1 on the single ControlItemRes of
                // the reply.
                terminal.Send(0x00, seq, Unit(0x0001));
            }

            var reply = api.Receive<TerminalControlRes>();
            Assert.Equal(new object[] { ApiCommandFixture.ControlTerminal, (ushort)43, "api-c" }, new object[] { reply.TerminalCode, reply.SEQ, reply.UserFlag });
            var item = Assert.IsType<ControlItemRes>(Assert.Single(reply.ProtocolUnitEntities));
            Assert.Equal(0x08, item.DATA_ITEM);
            Assert.Equal(1, item.IsSuccess);
        }

        [Fact]
        public void FileBlocksGoToTheTerminalAndItsAnswersBack()
        {
            var api = new ApiTestPeer(sync, "file");
            using (var terminal = new ApiTestTerminal(ApiCommandFixture.FileTerminal, server.UdpPort))
            {
                terminal.Login();
                byte seq;
                // firmware upgrade (0x0709): block 1 of 2, confirmed
                api.Send(new FileFirmwareUpgrade
                {
                    TerminalCode = terminal.Code, SEQ = 44, UserFlag = "api-f",
                    FileTotalBlock = 2, FileCurrentBlock = 1, CurrentBlockLenght = 4, CurrentBlockData = new byte[] { 1, 2, 3, 4 }
                });
                // Unit F1 carries flag byte 1, which comes back as the reply's Flag, then a byte
                // 1. After these come total 2, current 1, length 4 and the four data bytes.
                Assert.Equal(Bytes((ushort)0x0001, 1, 1, (ushort)2, (ushort)1, (ushort)4, new byte[] { 1, 2, 3, 4 }), terminal.Receive(0x0F, out seq));
                terminal.Send(0x00, seq, Unit(0x0001));
                // The reply is read before the next command is sent, so the two file commands
                // never wait on the terminal at the same time.
                var upgrade = api.Receive<FileFirmwareUpgradeRes>();
                Assert.Equal(new object[] { terminal.Code, (ushort)44, "api-f", (byte)1, (ushort)1, (ushort)2, (byte)1 },
                    new object[] { upgrade.TerminalCode, upgrade.SEQ, upgrade.UserFlag, upgrade.Flag, upgrade.FileCurrentBlock, upgrade.FileTotalBlock, upgrade.IsSuccress });

                // download to the SD card (0x0711): the block after the last carries the file name; denied (AFN 0 F2)
                api.Send(new FileDownload
                {
                    TerminalCode = terminal.Code, SEQ = 45, UserFlag = "api-d", FileName = "cfg.ini",
                    FileTotalBlock = 1, FileCurrentBlock = 2, CurrentBlockLenght = 3, CurrentBlockData = new byte[] { 7, 8, 9 }
                });
                // Here the flag is 2, and this is block 2 of a total of 1 with length 3. The name
                // follows the data as length 7 and cfg.ini.
                Assert.Equal(Bytes((ushort)0x0001, 2, 1, (ushort)1, (ushort)2, (ushort)3, new byte[] { 7, 8, 9 }, 7, "cfg.ini"), terminal.Receive(0x0F, out seq));
                // AFN 0 F2 denies the block, so IsSuccress is 0, while Flag and FileCurrentBlock
                // still match the command.
                terminal.Send(0x00, seq, Unit(0x0002));
                var download = api.Receive<FileDownloadRes>();
                Assert.Equal(new object[] { terminal.Code, (ushort)45, "api-d", (byte)2, (ushort)2, (byte)0 },
                    new object[] { download.TerminalCode, download.SEQ, download.UserFlag, download.Flag, download.FileCurrentBlock, download.IsSuccress });
            }
        }

        [Fact]
        public void FirmwareVersionIsStoredAndSentToTheApi()
        {
            var api = new ApiTestPeer(sync, "status");
            using (var terminal = new ApiTestTerminal(ApiCommandFixture.StatusTerminal, server.UdpPort))
            {
                terminal.Login();
                // DATA_ITEM 0x01 is the firmware version; unlike the items of the first test, it
                // goes to the terminal as a status query.
                api.Send(new TerminalParameterQuery
                {
                    TerminalCode = terminal.Code, SEQ = 46, UserFlag = "api-v",
                    ProtocolUnitEntities = new List<ProtocolUnitEntity> { new ProtocolUnitEntity { DATA_ITEM = 0x01 } }
                });
                // the firmware version is asked with a status query (AFN 0x0D F1)
                byte seq;
                Assert.Equal(Bytes((ushort)0x0001), terminal.Receive(0x0D, out seq));
                // The version comes back as the bytes of V2.01.07 in unit F1 of AFN 0x0D.
                terminal.Send(0x0D, seq, Unit(0x0001, Bytes("V2.01.07")));
            }

            var reply = api.Receive<TerminalParameterQueryRes>();
            Assert.Equal(new object[] { ApiCommandFixture.StatusTerminal, (ushort)46, "api-v" }, new object[] { reply.TerminalCode, reply.SEQ, reply.UserFlag });
            Assert.Equal("V2.01.07", Assert.IsType<TerminalFirmwareVersion>(Assert.Single(reply.ProtocolUnitEntities)).Version);
            // The row was inserted with an empty FIRMWAREVER; the test polls until it holds the
            // version the terminal sent.
            MainDatabase.WaitFor(() => (string)MainDatabase.Rows("SELECT FIRMWAREVER FROM TERMINALBASECONFIG WHERE TERMINALCODE = :TERMINALCODE",
                ApiCommandFixture.StatusTerminal)[0]["FIRMWAREVER"] == "V2.01.07", 10);
        }

        [Fact]
        public void OnLineStatusListsTheTerminalsOnLine()
        {
            var api = new ApiTestPeer(sync, "online");
            using (var terminal = new ApiTestTerminal(ApiCommandFixture.OnLineTerminal, server.UdpPort))
            {
                terminal.Login();
                var query = new TerminalOnLineStatus { SEQ = 47, UserFlag = "api-o" };
                // Offline comes first in the list and is left out of the reply.
                query.TerminalCodes.AddRange(new[] { ApiCommandFixture.Offline, terminal.Code, terminal.Code }); // a code listed twice is answered once
                api.Send(query);
            }
            // The reply is read after the terminal's UdpClient is closed. Closing it sends the
            // server nothing over UDP, and the reply still lists the terminal.
            var reply = api.Receive<TerminalOnLineStatusRes>();
            Assert.Equal(new object[] { (ushort)47, "api-o" }, new object[] { reply.SEQ, reply.UserFlag });
            Assert.Equal(new[] { ApiCommandFixture.OnLineTerminal }, reply.TerminalCodes);
        }

        [Fact]
        public void RegistrationForRealTimeDataIsKeptAndWithdrawn()
        {
            var api = new ApiTestPeer(sync, "regist");
            // These codes are not inserted and never logged in, yet their registration is kept.
            var codes = new[] { 0x0A110101u, 0x0A110102u };
            var regist = new TerminalRegistrationEntity();
            regist.Terminal.AddRange(codes);
            api.Send(regist);
            // Maps a terminal code to the points registered for its real-time data, keyed by their
            // tag.
            var transmission = SyncDataInteractiveSupervise.Instance.RealDataTransmissionDictionary;
            Func<uint, bool> registered = code =>
            {
                // TryGetValue and ContainsKey run inside one lock on the dictionary object.
                lock (transmission)
                {
                    Dictionary<string, SyncPoint> points;
                    return transmission.TryGetValue(code, out points) && points.ContainsKey(api.Tag);
                }
            };
            // No reply is read; the test polls until both codes list this peer's tag.
            MainDatabase.WaitFor(() => codes.All(registered), 20);

            // MSGSEQ 0x0805 on the same entity type withdraws the codes it lists.
            var unregist = new TerminalRegistrationEntity { MSGSEQ = 0x0805 };
            unregist.Terminal.Add(codes[0]);
            api.Send(unregist);
            MainDatabase.WaitFor(() => !registered(codes[0]), 20);
            // Withdrawing codes[0] leaves codes[1] registered for this peer.
            Assert.True(registered(codes[1]));
        }
    }

    /// <summary>
    /// The c-port API listener SocketFactory starts (ScmdListenHelper): registration frames go through
    /// TcpDataBuffer to the 016 TcpLogic of their MSGSEQ.
    /// </summary>
    [Collection("CoreListeners")]
    public class ApiCommandCPortTests
    {
        private readonly CoreListenersFixture fixture;

        public ApiCommandCPortTests(CoreListenersFixture fixture)
        {
            this.fixture = fixture;
            // TcpDataBuffer and the 016 TcpLogic take the parses from this registry
            TerminalServer.Register(typeof(TerminalLogin).Assembly, typeof(Authentication).Assembly);
        }

        [Fact]
        public void ClientRegistersAndUnregistersTerminals()
        {
            const string flag = "client01"; // not 3 bytes: the body starts after the UserFlag
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, fixture.CPort);
                client.ReceiveTimeout = CoreTestSupport.Wait;
                var stream = client.GetStream();
                Action<BaseTcpProtocolEntity> send = entity => ApiFrames.Send(stream, entity);
                var buffer = new List<byte>();
                // Every answer on this connection must be a ResponsedEntity; one buffer is shared
                // by all its receives.
                Func<ResponsedEntity> receive = () => Assert.IsType<ResponsedEntity>(ApiFrames.Receive(stream, buffer));

                // a frame whose checksum does not match is dropped; the login enters the client under its UserFlag and answers it
                var bad = ApiFrames.Registry().GetTcpParse(0x0101).Create(new AuthenticationEntity { UserFlag = "bad01", SEQ = 1, Key = "kkk" });
                // The frame is built for key kkk, and then its last 'k' byte is changed to 'j', so
                // the checksum no longer matches the content.
                bad[Array.LastIndexOf(bad, (byte)'k')] = (byte)'j';
                stream.Write(bad, 0, bad.Length);
                // The good login follows on the same connection. Both logins use SEQ 1, so it is
                // GetClient("bad01") being null that shows the bad frame was dropped, not the
                // answer.
                send(new AuthenticationEntity { UserFlag = flag, SEQ = 1, Key = "key123" });
                var answer = receive();
                // Result 0 answers the login at 0x0101 with its SEQ.
                Assert.Equal(new object[] { (ushort)0x0101, (ushort)1, (byte)0 }, new object[] { answer.SrcMSGSEQ, answer.SrcSerial, answer.Result });
                Assert.Null(TcpClientQueue.Create().GetClient("bad01"));

                // another client's connection closing takes only that client out
                using (var other = new TcpClient())
                {
                    // A second client, cp2, logs in on its own connection, and the wait confirms
                    // it is entered before that connection closes.
                    other.Connect(IPAddress.Loopback, fixture.CPort);
                    ApiFrames.Send(other.GetStream(), new AuthenticationEntity { UserFlag = "cp2", SEQ = 1, Key = "k" });
                    MainDatabase.WaitFor(() => TcpClientQueue.Create().GetClient("cp2") != null, 20);
                }
                // Closing cp2's connection removes cp2, while client01 stays entered; the
                // registration below reads its Terminals.
                MainDatabase.WaitFor(() => TcpClientQueue.Create().GetClient("cp2") == null, 20);

                var regist = new TerminalRegistrationEntity { UserFlag = flag, SEQ = 7 };
                regist.Terminal.AddRange(new[] { 0x0A110201u, 0x0A110202u });
                var frame = ApiFrames.Registry().GetTcpParse(0x0801).Create(regist);
                // The first 4 bytes go alone and the rest a second later, so the server gets the
                // frame in separate reads.
                stream.Write(frame, 0, 4); // a frame that comes in two reads is put together
                System.Threading.Thread.Sleep(1000);
                stream.Write(frame, 4, frame.Length - 4);
                answer = receive();
                // Result 0 and ResponseCode 0 accept the registration, answered with its MSGSEQ
                // and SEQ 7.
                Assert.Equal(new object[] { (ushort)0x0801, (ushort)7, (byte)0, (ushort)0 }, new object[] { answer.SrcMSGSEQ, answer.SrcSerial, answer.Result, answer.ResponseCode });
                // The client's Terminals hold both codes, in the order they were sent.
                Assert.Equal(new[] { 0x0A110201u, 0x0A110202u }, TcpClientQueue.Create().GetClient(flag).Terminals);

                var unregist = new TerminalRegistrationEntity { MSGSEQ = 0x0805, UserFlag = flag, SEQ = 8 };
                unregist.Terminal.Add(0x0A110201u);
                // The unregistration goes out in one write and withdraws only 0x0A110201.
                send(unregist);
                answer = receive();
                Assert.Equal(new object[] { (ushort)0x0805, (ushort)8, (byte)0 }, new object[] { answer.SrcMSGSEQ, answer.SrcSerial, answer.Result });
                Assert.Equal(new[] { 0x0A110202u }, TcpClientQueue.Create().GetClient(flag).Terminals);
            }
        }
    }

    /// <summary>
    /// The 016 logic of an auto terminal's query answers: each answer of a page asks for the next one; a
    /// storage frequency read back is set to 0 once.
    /// </summary>
    public class ApiCommandAutoTerminalTests
    {
        [Fact]
        public void AutoTerminalAnswersAreFollowedUp()
        {
            // There is no fixture or listener here: the 016 logic is called directly with a
            // hand-made terminal and source.
            CoreTestSupport.Plugins();
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // socket stands for the server side, as the terminal's CurrentSocket and the
                // source's Handler. udp is the terminal, and its endpoint is the RemoteIpEP and
                // Point that the follow-up frame goes to.
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                udp.Client.ReceiveTimeout = CoreTestSupport.Wait;
                var terminal = new TerminalEntity { TerminalCode = 0x0A110301, IsAuto = true, CurrentSocket = socket, RemoteIpEP = udp.Client.LocalEndPoint };
                var source = new WaitUdpProcessEntity { Handler = socket, Point = udp.Client.LocalEndPoint };
                // Wraps unit in an AFN 0x0A answer from the terminal and runs the logic, which
                // must return true. Then it reads what the logic sent to udp; if the logic sends
                // nothing, the receive times out.
                Func<IUnitEntity, IUdpUnitLogic, byte[]> answer = (unit, logic) =>
                {
                    var frame = new BaseUdpProtocolEntity { TerminalCode = terminal.TerminalCode, Afn = 0x0A };
                    frame.Units.Add(unit);
                    Assert.True(logic.Process(frame, terminal, source));
                    IPEndPoint from = null;
                    var raw = udp.Receive(ref from);
                    // AFN and units of the frame sent to the terminal
                    return raw.Skip(12).Take(1).Concat(raw.Skip(14).Take(raw.Length - 16)).ToArray();
                };

                // SD directory: 30 entries, entries 1..10 answered -> entries 11.. asked
                Assert.Equal(Bytes(0x0A, (ushort)0x0380, (ushort)11, (ushort)30), answer(
                    new ParameterEntityF32 { AFN = 0x0A, SdCardExplorerMaxCount = 30, SdCardExplorerCurrentMinCount = 1, SdCardExplorerCurrnetMaxCount = 10, SdCardExplorer = "" },
                    new ParamemterQueryLogicF32Method()));

                // upload: bytes 1..70000 of 100000 answered -> bytes 70001.. asked
                Assert.Equal(Bytes(0x0A, (ushort)0x0401, 70001u, 100000u), answer(
                    new ParameterEntityF33 { AFN = 0x0A, UploadFileMaxSize = 100000, UploadFileBeginByteIndex = 1, UploadFileEndByteIndex = 70000, UploadFileData = new byte[0] },
                    new ParamemterQueryLogicF33Method()));

                // storage frequency 5 read back -> set to 0 (AFN 4 F13), the terminal no longer auto
                Assert.Equal(Bytes(0x04, (ushort)0x0110, (ushort)0), answer(
                    new ParameterEntityF13 { AFN = 0x0A, SdCarStroreageFrequency = 5 },
                    new ParamemterQueryLogicF13Method()));
                // Reading back frequency 5 also clears IsAuto on the terminal entity, besides
                // sending F13 with 0.
                Assert.False(terminal.IsAuto);
            }
        }
    }
}
