/*
 * Runs the sync server in this process and plays its peers over loopback TCP. The collection
 * definition shares one SyncStatusFixture with every class in the collection. That fixture loads
 * the shipped peer config, points the TorsaLinAPI item at its own listener and installs a handler
 * that queues every handed-on frame in Handled. It then starts the server. Tests connect Peer
 * objects through ApiFrames and register them under tags ending in RunId. They then check the
 * answers, the server's SyncPoint records, TerminalManager state and what reached Handled. Peers
 * close only in the fixture's Dispose, which also removes this run's tags from the saved peer
 * list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TorsaLin.API.Protocols;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.API.Protocols.Parses;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using Xunit;

namespace TorsaLin.Tests
{
    /// <summary>
    /// SyncPointManager is a process singleton listening on one port: every test that starts it joins this collection.
    /// </summary>
    [CollectionDefinition("SyncPointManager")]
    public class SyncPointManagerCollection : ICollectionFixture<SyncStatusFixture>
    {
    }

    /// <summary>
    /// Loads the shipped IniFiles/TorsaLin.SyncStatus.config, points its listed API server at a loopback listener
    /// on a free port, and starts the sync server the way Init.StartSyncStatus does.
    /// </summary>
    public class SyncStatusFixture : IDisposable
    {
        /// <summary>
        /// Bound to port 0; the port the OS picks goes into the TorsaLinAPI config item, so the
        /// server's client side connects here.
        /// </summary>
        public readonly TcpListener ApiServer = new TcpListener(IPAddress.Loopback, 0);

        /// <summary>
        /// Holds the frames of every peer in the collection, so a test drains it until it finds one
        /// from its own tag.
        /// </summary>
        public readonly BlockingCollection<Tuple<BaseTcpProtocolEntity, SyncPoint>> Handled = new BlockingCollection<Tuple<BaseTcpProtocolEntity, SyncPoint>>();

        /// <summary>
        /// Peers stay connected until the end: TCPAsyncServer can hand a closed connection's receive args to a new
        /// connection and then close that one (reported), so no connection closes while the tests run.
        /// </summary>
        public readonly ConcurrentBag<IDisposable> Peers = new ConcurrentBag<IDisposable>();

        /// <summary>
        /// The first 8 hex characters of a new GUID. Tags end with it, so Dispose removes only this
        /// run's items from the saved list.
        /// </summary>
        public static readonly string RunId = Guid.NewGuid().ToString("N").Substring(0, 8);

        public SyncStatusFixture()
        {
            ApiFrames.Registry();

            ApiServer.Start();
            // The config is loaded first, then the local type and the API item are changed, and
            // Start comes last so the server runs with these values.
            SyncStatusConfigManager.Instance.LoadConfig();
            SyncStatusConfigManager.Instance.LocalPointType = SyncPointType.Main;
            SyncStatusConfigManager.Instance.UpdateConfigItems(new SyncStatusConfigItem
            {
                TagName = "TorsaLinAPI",
                IP = "127.0.0.1",
                Port = ((IPEndPoint)ApiServer.LocalEndpoint).Port
            });
            SyncPointManager.Instance.SyncProtocolHandler = (entity, point) => Handled.Add(Tuple.Create(entity, point));
            SyncPointManager.Instance.Start();
        }

        public void Dispose()
        {
            // The server stops before its peers close.
            SyncPointManager.Instance.Stop();
            ApiServer.Stop();
            foreach (var peer in Peers)
                peer.Dispose();
            // leave the peer list as it was loaded
            SyncStatusConfigManager.Instance.ConfigItems.RemoveAll(p => p.TagName.EndsWith(RunId));
            // Writes the list back without this run's tags.
            SyncStatusConfigManager.Instance.Save();
        }
    }

    [Collection("SyncPointManager")]
    public class SyncStatusTests
    {
        private const int Wait = 20000;

        private readonly SyncStatusFixture fixture;

        /// <summary>
        /// The peers this run registers; the peer list they are saved in lies in the shared output directory.
        /// </summary>
        private static string Tag(string name)
        {
            return name + "-" + SyncStatusFixture.RunId;
        }

        public SyncStatusTests(SyncStatusFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A peer speaking the 0x7E frames of the 012 parses.
        /// </summary>
        private sealed class Peer : IDisposable
        {
            private readonly TcpClient client;
            private readonly List<byte> buffer = new List<byte>();

            /// <summary>
            /// Set only by Register, passed to Join as the address for the connect-back, and
            /// stopped in Dispose.
            /// </summary>
            public TcpListener Reverse;

            public Peer(TcpClient client)
            {
                this.client = client;
                // A Receive with nothing arriving fails after Wait milliseconds.
                client.ReceiveTimeout = Wait;
            }

            public static Peer Connect()
            {
                var client = new TcpClient();
                client.Connect(IPAddress.Loopback, SyncStatusConfigManager.Instance.Port);
                return new Peer(client);
            }

            public int Available
            {
                // Counts the bytes still on the socket plus those already buffered but not yet
                // parsed; the broadcast test expects 0.
                get { return client.Available + buffer.Count; }
            }

            public void Send(BaseTcpProtocolEntity entity)
            {
                ApiFrames.Send(client.GetStream(), entity);
            }

            public BaseTcpProtocolEntity Receive()
            {
                // The buffer belongs to this peer, so bytes read past one frame feed its next
                // Receive.
                return ApiFrames.Receive(client.GetStream(), buffer);
            }

            public void Join(string tagName, SyncPointType type)
            {
                ApiFrames.Join(client.GetStream(), tagName, type, Reverse);
            }

            public void Dispose()
            {
                client.Close();
                if (Reverse != null)
                    Reverse.Stop();
            }
        }

        /// <summary>
        /// Connects, sends the peer's config (0xA000) and asks for the server's (0xAA00).
        /// </summary>
        private Peer Connect()
        {
            var peer = Peer.Connect();
            // Kept in the fixture's list, so the connection stays open for the rest of the run.
            fixture.Peers.Add(peer);
            return peer;
        }

        private Peer Register(string tagName, SyncPointType type, out SyncConfigEntity answer)
        {
            var peer = Connect();
            // The server is expected to connect to this listener after the join.
            peer.Reverse = new TcpListener(IPAddress.Loopback, 0);
            peer.Reverse.Start();
            peer.Join(tagName, type);
            // The first frame the server answers a join with is its own config.
            answer = Assert.IsType<SyncConfigEntity>(peer.Receive());
            return peer;
        }

        private static void AssertLocalConfig(SyncConfigEntity config)
        {
            Assert.Equal(SyncStatusConfigManager.Instance.LocalPointTagName, config.TagName);
            Assert.Equal(SyncStatusConfigManager.Instance.Port, config.Port);
            Assert.Equal((byte)SyncPointType.Main, config.SyncPointType);
        }

        private Peer Accept(TcpListener listener)
        {
            // Waits at most Wait milliseconds for the server to connect; the accepted peer is kept
            // open like the others.
            var accept = listener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(Wait), "no connection");
            var peer = new Peer(accept.Result);
            fixture.Peers.Add(peer);
            return peer;
        }

        [Fact]
        public void ClientSideConnectsToListedPeerAndSendsLocalConfig()
        {
            // No join is needed: the server connects to the listed API server on its own and sends
            // its config first.
            var api = Accept(fixture.ApiServer);
            AssertLocalConfig(Assert.IsType<SyncConfigEntity>(api.Receive()));
            SyncPoint point = SyncPointManager.Instance.FindSyncPoint("TorsaLinAPI", ConnectionModel.Client);
            Assert.NotNull(point);
            Assert.Equal(SyncPointType.TorsaLinAPI, point.SyncPointType);
        }

        [Fact]
        public void HandshakeAnswersConfigRequestAndConnectsBackToThePeer()
        {
            SyncConfigEntity answer;
            var peer = Register(Tag("node-handshake"), SyncPointType.TorsaLinAPI, out answer);
            AssertLocalConfig(answer);
            // The joined peer is recorded as a server-side point under its tag, and its config
            // item is added and saved.
            SyncPoint point = SyncPointManager.Instance.FindSyncPoint(Tag("node-handshake"), ConnectionModel.Server);
            Assert.NotNull(point);
            Assert.Equal(SyncPointType.TorsaLinAPI, point.SyncPointType);
            Assert.Contains(SyncStatusConfigManager.Instance.ConfigItems, p => p.TagName == Tag("node-handshake"));
            // the peer list was saved, and saving it kept the settings
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IniFiles");
            Assert.Contains(Tag("node-handshake"), File.ReadAllText(Path.Combine(dir, "SyncStatusConfigItems.xml")));
            Assert.Contains(SyncStatusConfigManager.Instance.LocalPointTagName, File.ReadAllText(Path.Combine(dir, "TorsaLin.SyncStatus.config")));

            // After the join, the server connects back to the peer's listener and sends its config
            // again.
            var back = Accept(peer.Reverse);
            AssertLocalConfig(Assert.IsType<SyncConfigEntity>(back.Receive()));
        }

        [Fact]
        public void HeartbeatIsEchoed()
        {
            var peer = Connect();
            peer.Send(new HEARTBEAT());
            // A heartbeat is answered without any join, and the answer carries MSGSEQ 0x0E0E.
            Assert.Equal(0x0E0E, Assert.IsType<HEARTBEAT>(peer.Receive()).MSGSEQ);
        }

        [Fact]
        public void OnAndOffLineAreAnsweredWithEAADAndKeptInTerminalManager()
        {
            SyncConfigEntity answer;
            var peer = Register(Tag("node-onoff"), SyncPointType.TorsaLinAPI, out answer);
            var time = new DateTime(2026, 1, 2, 3, 4, 5);
            // Sent with the entity's default MSGSEQ, which the checks below treat as on-line. Both
            // the on-line and the off-line frame are answered with 0xEAAD, echoing the codes and
            // the time.
            peer.Send(new TerminalOnOffLine { TerminalCodes = { 910001, 910002 }, DataTime = time });
            var res = Assert.IsType<TerminalOnOffLineRes>(peer.Receive());
            Assert.Equal(0xEAAD, res.MSGSEQ);
            Assert.Equal(new uint[] { 910001, 910002 }, res.TerminalCodes);
            Assert.Equal(time, res.DataTime);
            var status = TerminalManager.Instance.Find(910001);
            Assert.Equal(TerminalStatusEnum.OnLineAndLogined, status.Status);
            // The terminal is tied to the point whose tag sent the frame.
            Assert.Equal(Tag("node-onoff"), status.CurrentLoginedTorsaLin.TagName);

            // MSGSEQ 0xEAAC marks an off-line frame and sets only the listed code off line.
            peer.Send(new TerminalOnOffLine { MSGSEQ = 0xEAAC, TerminalCodes = { 910001 }, DataTime = time });
            res = Assert.IsType<TerminalOnOffLineRes>(peer.Receive());
            Assert.Equal(0xEAAD, res.MSGSEQ);
            Assert.Equal(new uint[] { 910001 }, res.TerminalCodes);
            Assert.Equal(TerminalStatusEnum.OffLine, TerminalManager.Instance.Find(910001).Status);
        }

        [Fact]
        public void OtherFramesGoToSyncProtocolHandler()
        {
            SyncConfigEntity answer;
            var peer = Register(Tag("node-handler"), SyncPointType.TorsaLinAPI, out answer);
            peer.Send(new TerminalRegistrationEntity { Terminal = { 920001, 920002 } });
            // Handled is shared by the whole collection. Frames from other tests' peers are taken
            // and dropped until one from this tag arrives or the deadline passes.
            var deadline = DateTime.Now.AddMilliseconds(Wait);
            Tuple<BaseTcpProtocolEntity, SyncPoint> handled;
            do
            {
                Assert.True(fixture.Handled.TryTake(out handled, Wait), "not handed to the handler");
            } while (handled.Item2.TagName != Tag("node-handler") && DateTime.Now < deadline);
            var registration = Assert.IsType<TerminalRegistrationEntity>(handled.Item1);
            Assert.Equal(new uint[] { 920001, 920002 }, registration.Terminal);
            // The frame came in on the connection the peer opened, so it is a server-side point.
            Assert.Equal(ConnectionModel.Server, handled.Item2.ConnectionModel);
        }

        [Fact]
        public void BroadcastReachesOnlyPointsOfTheGivenType()
        {
            SyncConfigEntity answer;
            var node = Register(Tag("node-torsalin"), SyncPointType.TorsaLin, out answer);
            var forward = Register(Tag("node-forward"), SyncPointType.Forward, out answer);
            Assert.Equal(SyncPointType.Forward, SyncPointManager.Instance.FindSyncPoint(Tag("node-forward"), ConnectionModel.Server).SyncPointType);
            // The frame bytes are built by the parse registered for 0x0E0E.
            byte[] frame = PluginModulesManager.Instance.GetTcpParse(0x0E0E).Create(new HEARTBEAT());
            SyncPointManager.Instance.Broadcast(frame, SyncPointType.TorsaLin);
            Assert.IsType<HEARTBEAT>(node.Receive());
            // The pause gives a wrongly sent frame time to reach the Forward peer before its byte
            // count is checked.
            Thread.Sleep(300);
            Assert.Equal(0, forward.Available);
        }
    }
}
