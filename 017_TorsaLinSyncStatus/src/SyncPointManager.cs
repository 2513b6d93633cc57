/*
 * Keeps one process-wide registry of peer connections in two roles: server-mode points that arrive
 * through a TCPAsyncServer listening on the configured port, and client-mode points that this side
 * dials out to each configured peer. Bytes from either role are copied into a SyncReceiver keyed
 * by the remote endpoint string and pushed onto a TaskReceiverProtocolResolve. Parsed messages
 * come back through SyncProtocolProcess, which first runs a config request and answer handshake to
 * learn the peer's tag name. After the handshake it hands messages to TerminalManager and
 * SyncProtocolHandler. SyncPointReceives and the two tag-keyed dictionaries are shared by the
 * receive callbacks, FindSyncPoint and Delete. Start must run before any traffic is expected, and
 * Stop shuts the listener down.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using torsaLin.Logs;
using TorsaLin.API.Protocols;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities.BaseSocket;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.SyncStatus
{
    /// <summary>
    /// 对等体数据管理
    /// </summary>
    public class SyncPointManager
    {
        #region Property Events
        /// <summary>
        /// Read-only view of the encoding field; nothing in this class reassigns it after
        /// construction.
        /// </summary>
        public Encoding StringEncoding
        {
            get
            {
                return _StringEncoding;
            }
        }
        /// <summary>
        /// Set to GB2312 when the instance is constructed.
        /// </summary>
        Encoding _StringEncoding = Encoding.GetEncoding("GB2312");

        /// <summary>
        /// 接收数据
        /// 注意，此处会调用脚本处理实时接收到的对等体数据可作为空中下发包的处理
        /// 此处为了处理地铁新需求:紧急状态下,车载台保留所有历史营运数据,
        /// 待网络恢复后，顺序发车
        /// 原先的需求，此处仅保留最新的数据，最近1秒内(5个包),仅保留最后一个包(包号最大的)
        /// 这种处理方式，顺序发送5个包，接收端将取最后一个包做显示，即实时接收到的数据时，最后一个包将作为显示数据使用
        /// </summary>
        public event EventHandler<SyncPointEventArgs> Received;

        /// <summary>
        /// 删除事件
        /// </summary>
        public event EventHandler<SyncPointEventArgs> OnDeleted;

        /// <summary>
        /// 添加事件
        /// </summary>
        public event EventHandler<SyncPointEventArgs> OnAdded;

        /// <summary>
        /// Both receive paths push a SyncReceiver here after appending new bytes to it. Start
        /// launches it before the listener opens, so there is a consumer when the first data
        /// arrives.
        /// </summary>
        private TaskReceiverProtocolResolve taskReceiver = new TaskReceiverProtocolResolve();

        /// <summary>
        /// 此为真正的实时数据处理对接口
        /// 当非MSSoftTorsaLinByte协议数据包接收后,
        /// 不做解析处理，直接发送给脚本处理程序处理，脚本处理程序，需要回构成MSSoftTorsaLinByte协议数据包
        /// 实时数据，从UDP发使用脚本发出
        /// 实时数据，在TCP接收到使用t脚本处理
        /// 对于地铁只保留5帧数据中的最后一帧：此最后一帧的解析由脚本处理
        /// </summary>
        public System.Action<byte[], SyncPoint> RealDataReceiveHandler { get; set; }

        /// <summary>
        /// 数据同步过程中，自动接收到的事件处理
        /// 此对象将数据处理内部消息如HEARTBEAT,SYNCCONFIG,SYNCREQUESTCONFIG
        /// 当此事件触发后，也将触发ProtocolProc将再也能触发IDEF中的通讯协议触发
        /// </summary>

        public System.Action<BaseTcpProtocolEntity, SyncPoint> SyncProtocolHandler { get; set; }

        /// <summary>
        /// 终端管理对象
        /// 在数据同步组件中，终端管理,一旦接收到UDP数据包,将触发终端上线处理,即解析数据，更新已定义的终端信息
        /// </summary>
        public TerminalManager TerminalManager
        {
            // Returns the TerminalManager singleton on every call instead of holding a reference.
            // SyncProtocolProcess uses it only for messages from points that have finished the
            // handshake.
            get { return TerminalManager.Instance; }
        }
        #endregion
        /// <summary>
        /// 管理数据同步点集合
        /// </summary>
        protected Dictionary<string, SyncReceiver> SyncPointReceives = new Dictionary<string, SyncReceiver>();

        /// <summary>
        /// Taken around the creation and insertion of receivers in ServerReceiveHandler,
        /// ClientConnectionCompleted and ReceiveCompleted.
        /// </summary>
        protected object LockSyncPointReceives = new object();

        /// <summary>
        /// Created eagerly when the type is initialised. The constructor therefore builds the TCP
        /// server but does not listen until Start is called.
        /// </summary>
        private static readonly SyncPointManager instance = new SyncPointManager();

        public static SyncPointManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 系统主动联入时，建立连接时管理连接点集合
        /// 即服务端模式
        /// </summary>
        protected ConcurrentDictionary<string, SyncPoint> ServerSyncPointCollections { get; set; }

        /// <summary>
        ///  此两个集中会有重复,最终使用集中作用
        /// 采用主机连接模式
        /// 即客户端模式
        /// </summary>
        protected ConcurrentDictionary<string, SyncPoint> ClientSyncPointCollections { get; set; }

        /// <summary>
        ///  TCP连接服务端端口
        /// </summary>
        protected TCPAsyncServer TCpServer
        {
            get { return tCPServer; }
        }

        /// <summary>
        /// Created and wired in the constructor, but it accepts connections only after Start calls
        /// Listen.
        /// </summary>
        private TCPAsyncServer tCPServer;

        /// <summary>
        /// Created lazily the first time StartClientConnections finds an existing client point and
        /// needs to send it a heartbeat.
        /// </summary>
        protected HEARTBEAT hear;

        /// <summary>
        /// Looked up only once, together with hear, because the lazy check is on hear. If no parser
        /// is registered for the heartbeat sequence, it stays null and heartbeats are skipped
        /// without a message.
        /// </summary>
        protected ITcpParse hearParse;

        /// <summary>
        /// 已接收实时数据包个数
        /// </summary>
        internal long receiveRealTimeDataCount = 0;

        /// <summary>
        ///  已接收实时数据包个数
        /// </summary>
        public long ReceiveRealTimeDataCount
        {
            // This class only reads the counter and never changes it.
            get { return receiveRealTimeDataCount; }
        }

        /// <summary>
        /// Protected, so outside code reaches the manager through Instance. Both dictionaries and
        /// the server callbacks are in place before any listen happens, so no early event finds
        /// them missing.
        /// </summary>
        protected SyncPointManager()
        {
            ServerSyncPointCollections = new ConcurrentDictionary<string, SyncPoint>();
            ClientSyncPointCollections = new ConcurrentDictionary<string, SyncPoint>();

            //注册TCPServer接收处理
            tCPServer = new TCPAsyncServer();
            // Every chunk of data on an accepted connection is routed to ServerReceiveHandler.
            tCPServer.Handler = ServerReceiveHandler;
            // A connection closed by the server side is mapped back to its server point and
            // deleted.
            tCPServer.OnClientClosed += tCPServer_OnClientClosed;
        }
        /// <summary>
        /// 启动同步服务
        /// </summary>
        public void Start()
        {
            //启动TCPServer,等待远程的连接请求
            taskReceiver.Start();
            // Start uses four fixed 200 ms pauses and StartClientConnections adds 100 ms per new
            // dial. With three peers to dial, Start blocks for about 800 + 300 = 1100 ms.
            Thread.Sleep(200);
            LogProvider.Create().Write(torsaLin.Logs.EventType.Information, "同步数据接收器启动");
            // Listens on the configured port, passing null as the second argument.
            tCPServer.Listen(SyncStatusConfigManager.Instance.Port, null);
            Thread.Sleep(200);
            //启动客户端连接，第一次启动时，客户端应该没有任何连接
            StartClientConnections();

            Thread.Sleep(200);
            // Logged after the outgoing connections have been initiated. Their connects finish
            // asynchronously, so some may still be pending at this point.
            LogProvider.Create().Write(torsaLin.Logs.EventType.Information, "数据同步组件启动");
            Thread.Sleep(200);

        }

        /// <summary>
        /// 停止数据同步服务
        /// </summary>
        public void Stop()
        {
            // Stops accepting and serving server-side connections before any points are removed.
            tCPServer.Stop();
            // Iterates over a snapshot array, so removals from SyncPointReceives during the loop
            // do not disturb the enumeration.
            foreach (var item in SyncPointReceives.ToArray())
            {
                // Passes only the tag name, so OnClientClosed and conntype keep their default
                // values.
                Delete(item.Value.SyncPoint.TagName);
            }
        }

        /// <summary>
        /// 添加数据同步点
        /// 但要注意，对本模块，此方法只为发送数据的同步测试
        /// 真正添加同步是在InComCore中，读取数据库在接受到同步点请求的添加信息，用户信所在本模中添加Add
        /// </summary>
        /// <param name="syncPoint"></param>
        public bool Add(SyncPoint syncPoint)
        {
            // Stays false when ConnectionModel is neither Server nor Client. It is also false when
            // the tag name is already present, because TryAdd refuses duplicates and keeps the
            // existing point.
            bool bRet = false;
            if (syncPoint.ConnectionModel == ConnectionModel.Server)
                bRet = ServerSyncPointCollections.TryAdd(syncPoint.TagName, syncPoint);

            if (syncPoint.ConnectionModel == ConnectionModel.Client)
                bRet = ClientSyncPointCollections.TryAdd(syncPoint.TagName, syncPoint);

            // OnAdded is raised whatever TryAdd returned. The return value is the only way to tell
            // whether the point was actually stored.
            if (OnAdded != null)
            {
                OnAdded(this, new SyncPointEventArgs(syncPoint));
            }
            return bRet;
        }

        /// <summary>
        /// 删除数据同步点
        /// </summary>
        /// <param name="TagName"></param>
        public void Delete(string TagName, bool OnClientClosed = false, ConnectionModel conntype = ConnectionModel.None)
        {

            // Debug.WriteLine produces output only in builds that define DEBUG.
            Debug.WriteLine(TagName + "断线" + conntype);
            try
            {
                // With the default conntype None, neither branch below runs and the call only
                // writes the debug line.
                if (conntype == ConnectionModel.Server)
                {
                    SyncPoint point = null;
                    ServerSyncPointCollections.TryGetValue(TagName, out point);
                    if (point != null)
                    {
                        // Marked unusable first, so Send overloads that take a SyncPoint stop
                        // writing to it while it is being torn down.
                        point.CanUser = false;
                        // True when called from tCPServer_OnClientClosed, where the server has
                        // already dropped the connection, so closing it again is skipped.
                        if (!OnClientClosed)
                        {
                            try
                            {
                                // Reading RemoteEndPoint on a disposed socket throws
                                // ObjectDisposedException. That exception and socket errors are
                                // ignored, so the bookkeeping below still runs.
                                tCPServer.CloseClient(point.SocketHandler.RemoteEndPoint as IPEndPoint);
                            }
                            catch (ObjectDisposedException)
                            {
                            }
                            catch (SocketException)
                            {
                            }
                        }
                        SyncPoint syncPoint;
                        // Removed before OnDeleted fires, so handlers that search the collection
                        // no longer find the point.
                        ServerSyncPointCollections.TryRemove(TagName, out syncPoint);
                        if (OnDeleted != null)
                        {
                            OnDeleted(this, new SyncPointEventArgs(point));
                        }
                        point.SocketArgs = null;
                        SyncReceiver receiver = null;
                        // The receiver is keyed by the endpoint string, the same key the receive
                        // handlers used when they created it.
                        SyncPointReceives.TryGetValue(point.RemotePoint, out receiver);
                        if (receiver != null)
                        {
                            lock (SyncPointReceives)
                            {
                                SyncPointReceives.Remove(point.RemotePoint);
                            }
                            // Disposed after it has left the dictionary, so a concurrent lookup
                            // cannot get a receiver that is being disposed.
                            receiver.Dispose();
                        }
                        StatusLogDiagnostics.Instance.Write(EventType.Information, string.Format("服务端模式联接{0},{1}断开", point.TagName, point.RemotePoint));
                    }
                }

                if (conntype == ConnectionModel.Client)
                {
                    SyncPoint point = null;
                    ClientSyncPointCollections.TryGetValue(TagName, out point);
                    if (point != null)
                    {
                        point.CanUser = false;
                        // Unlike the server branch, the client branch closes its own socket. The
                        // null endpoint keeps CloseClientConnection from calling back into Delete.
                        CloseClientConnection(point.SocketHandler, null);
                        // Unsubscribes and disposes the receive SocketAsyncEventArgs before the
                        // point is forgotten.
                        CloseEventAregByEvent(point.SocketArgs);
                        SyncPoint syncPoint;
                        ClientSyncPointCollections.TryRemove(TagName, out syncPoint);
                        if (OnDeleted != null)
                        {
                            OnDeleted(this, new SyncPointEventArgs(point));
                        }
                        point.SocketArgs = null;
                        SyncReceiver receiver = null;
                        SyncPointReceives.TryGetValue(point.RemotePoint, out receiver);
                        if (receiver != null)
                        {
                            lock (SyncPointReceives)
                            {
                                SyncPointReceives.Remove(point.RemotePoint);
                            }
                            receiver.Dispose();
                        }
                        StatusLogDiagnostics.Instance.Write(EventType.Information, string.Format("客户端模式联接{0},{1}断开", point.TagName, point.RemotePoint));
                    }
                    else
                    {
                        // Only the client branch reports an unknown tag; a missing server tag is
                        // ignored quietly.
                        StatusLogDiagnostics.Instance.Write(EventType.Error, "未知终端数据节点下线:请确认,数据同步处理是否有逻辑处理错误节点名: " + TagName);
                    }
                }
            }
            catch (System.Exception err)
            {

                // Every failure is logged and swallowed, so callers such as Stop and
                // CloseClientConnection carry on.
                StatusLogDiagnostics.Instance.Write(EventType.Error, "数据节点下线出现异常:" + (string.IsNullOrEmpty(TagName) ? string.Empty : TagName) + err.ToString());
            }
        }

        private void tCPServer_OnClientClosed(object sender, TCPAsyncServerCloseConnEventArgs e)
        {
            // A close without an endpoint cannot be matched to a point, so it is ignored.
            if (e.ClosedEndPoint == null)
                return;

            string RemoteEndPointString = e.ClosedEndPoint.ToString();
            SyncPoint syncPoint = null;
            // Linear scan of a snapshot of the server points, comparing endpoint strings; the
            // first match wins.
            foreach (SyncPoint p in ServerSyncPointCollections.Values.ToList())
            {
                if (p.RemotePoint == RemoteEndPointString)
                {
                    syncPoint = p;
                    break;
                }
            }
            if (syncPoint != null)
            {
                // Passes true so Delete does not ask the server to close a connection it has
                // already closed.
                Delete(syncPoint.TagName, true, ConnectionModel.Server);
            }
        }

        /// <summary>
        /// 对同步点广播数据
        /// </summary>
        /// <param name="byteArrayData"></param>
        /// <param name="type">对哪组同步点下发数据，可能只对车台下发，或只对控制中心下发或全部下发(默认)</param>
        
        public void Broadcast(byte[] byteArrayData, SyncPointType type = SyncPointType.TorsaLin)
        {
            // Sends only to server-mode points. The default type matches only points whose type is
            // TorsaLin, and passing None sends to every server point.
            ServerSyncPointCollections.Values.ToList().ForEach(s =>
                {
                    if (s.SyncPointType == type || type == SyncPointType.None)
                    {
                        this.Send(s, byteArrayData);
                    }
                });
        }

        /// <summary>
        /// 使用SyncPoint发送样本对象发送
        /// </summary>
        /// <param name="syncPoint"></param>
        /// <param name="senddata"></param>
        public void Send(SyncPoint syncPoint, byte[] senddata, bool CanRecerd = true)
        {
            // Points without a socket, or already marked unusable by Delete, are skipped silently.
            if (syncPoint.SocketHandler == null)
                return;
            if (syncPoint.CanUser)
            {
                Send(syncPoint.SocketHandler, senddata, CanRecerd);
            }
        }

        /// <summary>
        /// 使用SyncPoint发送样本对象发送
        /// </summary>
        /// <param name="syncPoint"></param>
        /// <param name="protocol"></param>
        public void Send(SyncPoint syncPoint, BaseTcpProtocolEntity protocol)
        {
            // The bytes are built by the parser registered for the message sequence. If no parser
            // is registered, nothing is sent.
            ITcpParse parse = PluginModulesManager.Instance.GetTcpParse(protocol.MSGSEQ);
            if (parse != null)
            {
                Send(syncPoint, parse.Create(protocol));
            }
        }

        /// <summary>
        /// 使用Socket实例直接发送数据，仅用于握手时用，正常数据使用SyncPoint使用发送
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="senddata"></param>
        /// <param name="CanRecerd">在数据发送在日志中判断,如果协议msseq,==充数据取协议中的TAGNAME,为实时数据会反复冲写,会导致实时数据丢包严重,对于实时数据取CanRecerd=false,即不记录历史日志</param>
        public void Send(Socket socket, byte[] senddata, bool CanRecerd = true)
        {
            // A null socket is ignored. Every send exception is logged at Information level and
            // not rethrown, so callers cannot tell that a send failed.
            if (socket != null)
            {
                try
                {
                    int sendCount = 0;
                    sendCount += socket.Send(senddata);
                    // Real-time traffic should pass false here so the send log does not slow it
                    // down.
                    if (CanRecerd)
                        StatusLogDiagnostics.Instance.WriteSend(senddata, SyncStatusConfigManager.Instance.LocalPointTagName);
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    StatusLogDiagnostics.Instance.Write(EventType.Information, e);
                }
                catch (System.ObjectDisposedException e)
                {
                    StatusLogDiagnostics.Instance.Write(EventType.Information, e);
                }
                catch (System.Exception e)
                {
                    StatusLogDiagnostics.Instance.Write(EventType.Information, e);
                }
            }
        }

        /// <summary>
        /// Same as the SyncPoint overload but skips the CanUser check, which is why the handshake
        /// path uses it.
        /// </summary>
        public void Send(System.Net.Sockets.Socket socket, TorsaLin.Utilities.Protocol.BaseTcpProtocolEntity protocol)
        {
            ITcpParse parse = PluginModulesManager.Instance.GetTcpParse(protocol.MSGSEQ);
            if (parse != null)
            {
                if (socket != null)
                {
                    Send(socket, parse.Create(protocol));
                }
            }
        }

        /// <summary>
        /// 向本终端数据组件一个已经连接的对端数据组件发送本地配置
        /// 即本数据组件配置信息
        /// </summary>
        /// <param name="socket"></param>
        public void SendLocalConfig(Socket socket)
        {
            //发送本地同步配置信息
            SyncConfigEntity localScp = new SyncConfigEntity
            {
                Port = (ushort)SyncStatusConfigManager.Instance.Port,
                SyncPointType = (byte)SyncStatusConfigManager.Instance.LocalPointType,
                Remark = SyncStatusConfigManager.Instance.Remarks,
                IP = SyncStatusConfigManager.Instance.IP.ToString(),
                TagName = SyncStatusConfigManager.Instance.LocalPointTagName
            };
            // Port is cast to ushort and the point type to byte. For example, a configured port of
            // 70000 would be sent as 70000 - 65536 = 4464.
            this.Send(socket, localScp);
        }

        #region Event
        /// <summary>
        /// 客户端无法连接到服务端时触发事件
        /// </summary>
        public event EventHandler<SocketAsyncEventArgs> OnConnectionFail;
        /// <summary>
        /// 根据节点名称,查询节点对象
        /// </summary>
        /// <param name="tagName"></param>
        /// <returns></returns>
        public SyncPoint FindSyncPoint(string tagName, ConnectionModel connModel = ConnectionModel.None)
        {
            // With None, server points are searched first. A server hit returns at once, even if a
            // client point with the same tag exists.
            SyncPoint point = null;
            if (connModel == ConnectionModel.None || connModel == ConnectionModel.Server)
            {
                ServerSyncPointCollections.TryGetValue(tagName, out point);
                if (point != null)
                {
                    // A socket that reports itself as not connected is probed by reading
                    // RemoteEndPoint. If the probe throws, the point is deleted and null is
                    // returned; if it succeeds, the point is still returned.
                    if (!point.SocketHandler.Connected)
                    {
                        try
                        {
                            string s = point.SocketHandler.RemoteEndPoint.ToString();
                        }
                        catch (SocketException)
                        {
                            Delete(tagName, false, ConnectionModel.Server);
                            return null;
                        }
                        catch (ObjectDisposedException)
                        {
                            Delete(tagName, false, ConnectionModel.Server);
                            return null;
                        }
                    }
                    return point;
                }
            }

            if (connModel == ConnectionModel.None || connModel == ConnectionModel.Client)
            {
                ClientSyncPointCollections.TryGetValue(tagName, out point);
                if (point != null)
                {
                    if (!point.SocketHandler.Connected)
                    {
                        try
                        {
                            string s = point.SocketHandler.RemoteEndPoint.ToString();
                        }
                        catch (SocketException)
                        {
                            Delete(tagName, false, ConnectionModel.Client);
                            return null;
                        }
                        catch (ObjectDisposedException)
                        {
                            Delete(tagName, false, ConnectionModel.Client);
                            return null;
                        }
                    }
                    return point;
                }
            }
            // Reached only when no dictionary held the tag, so the result is null.
            return point;
        }

        #endregion
        #region 接收处理


        /// <summary>
        /// Tcp服务端接收事件
        /// </summary>
        /// <param name="e">包含队端数据组件的套接字及传输数据量。传输数据量大于0且连接成功连接时，处理远端数据组件传给本端的数据</param>
        /// <param name="ep">远端地址</param>
        protected void ServerReceiveHandler(SocketAsyncEventArgs e, EndPoint ep)
        {
            // Only events whose UserToken is a Socket are handled.
            Socket Socket = e.UserToken as Socket;
            if (Socket == null)
                return;
            // Zero-byte or failed receives are ignored here; closed connections reach this class
            // through OnClientClosed.
            if (e.BytesTransferred > 0 && e.SocketError == SocketError.Success)
            {
                //轮询接收服务器端处理

                IPEndPoint endPoint = ep as IPEndPoint;
                string remotePoint = endPoint.ToString();
                SyncReceiver receiver = null;
                // The first data from an endpoint creates a receiver whose point has no tag and
                // type None. That point joins ServerSyncPointCollections only when
                // SyncProtocolProcess handles it.
                if (!SyncPointReceives.ContainsKey(remotePoint))
                {
                    lock (LockSyncPointReceives)
                    {
                        receiver = new SyncReceiver()
                        {
                            SyncPoint = new SyncPoint(Socket, null, SyncPointType.None, ConnectionModel.Server) { SocketArgs = e },
                            ProtocolReceivedHandler = SyncProtocolProcess   //每个同步点接收时,协议处理使用相同方法进行处理
                        };
                        SyncPointReceives.Add(remotePoint, receiver);
                    }
                }
                else
                {
                    SyncPointReceives.TryGetValue(remotePoint, out receiver);
                }

                if (receiver != null)
                {
                    // The data is copied out because e.Buffer is reused by the next receive on the
                    // same SocketAsyncEventArgs.
                    byte[] tmpbuf = new byte[e.BytesTransferred];
                    Buffer.BlockCopy(e.Buffer, 0, tmpbuf, 0, tmpbuf.Length);
                    receiver.Receive(tmpbuf);
                    // Pushed only after the bytes are appended, so the resolver sees the new data
                    // when it takes the receiver.
                    taskReceiver.Push(receiver);
                }
            }
        }

        /// <summary>
        /// 根据不同协议,进行不同逻辑处理
        /// </summary>
        /// <param name="tcpprotocl"></param>
        /// <param name="syncpoint"></param>
        protected void SyncProtocolProcess(BaseTcpProtocolEntity tcpprotocl, SyncPoint syncpoint)
        {

            // Message sequence 3598 is sent straight back over the point it arrived on, only for
            // server-mode points. It is tested first, so it bypasses the handshake branches below.
            if (tcpprotocl.MSGSEQ == 3598)
            {
                //直接转发
                if (syncpoint.ConnectionModel == ConnectionModel.Server)
                {
                    Send(syncpoint, tcpprotocl);
                }
            }
            else if (tcpprotocl is SyncConfigRequestEntity)
            {
                //发送本地配置,即本数据组件配置信息
                SendLocalConfig(syncpoint.SocketHandler);
            }
            else if (string.IsNullOrEmpty(syncpoint.TagName))
            {
                //添加Server，syncPointType对端数据组件
                if (tcpprotocl is SyncConfigEntity)
                {
                    // This branch is the handshake: a point without a tag takes its identity and
                    // address from the peer's SyncConfigEntity.
                    SyncConfigEntity rcf = tcpprotocl as SyncConfigEntity;
                    syncpoint.CurrentItem = new SyncStatusConfigItem
                    {
                        TagName = rcf.TagName,
                        Port = rcf.Port,
                        IP = rcf.IP,
                        Remark = rcf.Remark
                    };
                    SyncPointType spt = SyncPointType.None;
                    // Converts the byte to a name and back to the enum. If the byte names no
                    // member, GetName returns null, TryParse fails, and spt is left at the enum's
                    // default value.
                    Enum.TryParse<SyncPointType>(Enum.GetName(spt.GetType(), rcf.SyncPointType), out spt);
                    syncpoint.CurrentItem.SyncPointType = spt;
                    syncpoint.SyncPointType = spt;
                    syncpoint.TagName = syncpoint.CurrentItem.TagName;
                }

                // Called even when the message was not a SyncConfigEntity. A duplicate tag leaves
                // the earlier point in place, as Add explains.
                Add(syncpoint);
                if (syncpoint.ConnectionModel == ConnectionModel.Server)
                {
                    StatusLogDiagnostics.Instance.Write(EventType.Information, string.Format("服务端模式新联接{0},{1}已经建立", syncpoint.TagName, syncpoint.RemotePoint));
                    //先有server端，再建立client
                    SyncPoint tmp = null;
                    // A peer that dialed in should also have an outgoing connection. If none
                    // exists, one is started. If the existing one is disconnected, it is deleted
                    // and redialed.
                    ClientSyncPointCollections.TryGetValue(syncpoint.TagName, out tmp);
                    if (tmp == null)
                    {
                        StartClientConnections(syncpoint.CurrentItem);
                    }
                    else
                    {
                        if (!tmp.SocketHandler.Connected && !string.IsNullOrEmpty(tmp.TagName))
                        {
                            Delete(tmp.TagName, false, tmp.ConnectionModel);
                            StartClientConnections(syncpoint.CurrentItem);
                        }
                    }
                }
                // Passes the point's CurrentItem to the configuration manager's item update.
                SyncStatusConfigManager.Instance.UpdateConfigItems(syncpoint.CurrentItem);
            }
            else if (syncpoint.CurrentItem == null)
            {
                //再次发送会请求本节点配置信息
                SyncConfigRequestEntity scr = new SyncConfigRequestEntity
                {
                    TagName = SyncStatusConfigManager.Instance.LocalPointTagName
                };
                // A point that has a tag but no CurrentItem is asked again for its config. The
                // parser is looked up with GetParse, and the request is sent through the SyncPoint
                // overload, so it is dropped if the point is unusable.
                ITcpParse parse = PluginModulesManager.Instance.GetParse(scr.MSGSEQ);
                if (parse != null)
                {
                    Send(syncpoint, parse.Create(scr));
                }
            }
            else
            {
                // A fully identified point updates terminal state first. Then SyncProtocolHandler
                // runs, and its exceptions are logged as warnings so processing of later messages
                // continues.
                this.TerminalManager.TerminalOnOffLine(tcpprotocl, syncpoint);
                //触发事件
                if (SyncProtocolHandler != null)
                {
                    try
                    {
                        SyncProtocolHandler(tcpprotocl, syncpoint);
                    }
                    catch (System.Exception e)
                    {
                        LogProvider.Create().Write(EventType.Warning, string.Format("数制同步对应消息ID,{0}的处理逻辑 . SyncProtocolProcess方法中,出现末处理异常{1}", tcpprotocl.MSGSEQ, e.ToString()));
                    }
                }

            }

        }

        #endregion
        #region 客户端配置
        /// <summary>
        /// 客户端联入
        /// 对端数据组件处理
        /// 启动调用
        /// 增加节点调用
        /// </summary>
        public void StartClientConnections()
        {
            // Dials every configured item except the one whose tag is this node's own tag.
            foreach (var configItem in SyncStatusConfigManager.Instance.ConfigItems)
            {
                if (configItem.TagName != SyncStatusConfigManager.Instance.LocalPointTagName)
                    StartClientConnections(configItem);
            }
        }

        /// <summary>
        /// 添加客户端一个连接
        /// 各同步点ConfigItem为独立配置
        /// </summary>
        /// <param name="configItem"></param>
        public void StartClientConnections(SyncStatusConfigItem configItem)
        {
            SyncPoint sp;
            // A tag that already has a client point gets a heartbeat instead of a new connection,
            // so calling this repeatedly keeps existing links active.
            ClientSyncPointCollections.TryGetValue(configItem.TagName, out sp);
            if (sp == null || sp.ConnectionModel != ConnectionModel.Client)
            {
                // Waits 100 ms before each new outgoing connection.
                Thread.Sleep(100);
                CreateClientConnection(configItem);
            }
            else
            {
                if (hear == null)
                {
                    hear = new HEARTBEAT();
                    hearParse = PluginModulesManager.Instance.GetTcpParse(hear.MSGSEQ);
                }
                if (hearParse != null)
                {
                    byte[] hearSend = hearParse.Create(hear);
                    Send(sp, hearSend);
                }
                //存在的不发送本地配置信息
            }
        }
        /// <summary>
        /// 启动客户端连接
        /// </summary>
        protected void CreateClientConnection(SyncStatusConfigItem configItem)
        {
            // Creates an IPv4 TCP socket. IPAddress.Parse throws FormatException for a malformed
            // IP, and that exception is not caught here.
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            var saea = new SocketAsyncEventArgs();
            saea.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(configItem.IP), configItem.Port);
            saea.Completed += ClientConnectionCompleted;
            // The anonymous token is read back with dynamic in ClientConnectionCompleted. It keeps
            // the socket and the config item that started the attempt.
            saea.UserToken = new { socket = socket, configItem = configItem };
            socket.ConnectAsync(saea);
        }

        /// <summary>
        /// 服务端模式客户端联接完成,事情完成后,
        /// 客户端向远端服务器发送数据组件本地配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ClientConnectionCompleted(object sender, SocketAsyncEventArgs e)
        {
            var token = e.UserToken;
            // Read first because every branch below needs either the config item or the socket
            // from the token.
            var configItem = ((dynamic)token).configItem as SyncStatusConfigItem;

            //If connect socket successfully.
            if (e.ConnectSocket != null)
            {
                if (e.SocketError == SocketError.Success)
                {
                    // This SocketAsyncEventArgs served only the connect, so it is detached, and
                    // receiving uses a new one.
                    e.Completed -= ClientConnectionCompleted;

                    var acceptSaea = new SocketAsyncEventArgs();
                    acceptSaea.AcceptSocket = e.ConnectSocket;

                    var RemoteEndPoint = e.ConnectSocket.RemoteEndPoint.ToString();

                    // The endpoint string stored as UserToken is the SyncPointReceives key used
                    // later by ReceiveCompleted, StartReceive and CloseClientConnection.
                    acceptSaea.UserToken = RemoteEndPoint;

                    // Each client connection gets its own 256000-byte receive buffer.
                    acceptSaea.SetBuffer(new byte[256000], 0, 256000);
                    acceptSaea.Completed += ReceiveCompleted;

                    //Start receive
                    if (acceptSaea.AcceptSocket.Connected && configItem.TagName != SyncStatusConfigManager.Instance.LocalPointTagName)
                    {
                        lock (LockSyncPointReceives)
                        {
                            // If a receiver already exists for this endpoint, no new point is
                            // registered, but receiving and the config send below still happen.
                            if (!SyncPointReceives.ContainsKey(RemoteEndPoint))
                            {
                                var syncPoint = new SyncPoint(e.ConnectSocket, configItem.TagName, configItem.SyncPointType, ConnectionModel.Client)
                                {
                                    CurrentItem = configItem,
                                    SocketArgs = acceptSaea
                                };
                                SyncReceiver receiver = new SyncReceiver()
                                {
                                    SyncPoint = syncPoint,
                                    ProtocolReceivedHandler = SyncProtocolProcess//每个同步点接收时,协议处理使用相同方法进行处理
                                };
                                SyncPointReceives.Add(RemoteEndPoint, receiver);
                                // The point is registered under the lock together with its
                                // receiver, so both exist before any data for it is processed.
                                this.Add(syncPoint);
                            }
                        }
                        StatusLogDiagnostics.Instance.Write(EventType.Information, string.Format("客户端模式新联接{0},{1}已经建立", configItem.TagName, RemoteEndPoint));
                        // A 20 ms pause comes before receiving starts.
                        Thread.Sleep(20);
                        // Receiving is armed before the local config is sent, so the peer's reply
                        // has a pending receive to land in.
                        StartReceive(acceptSaea, acceptSaea.AcceptSocket);
                        //发送本地地标信息
                        SendLocalConfig(acceptSaea.AcceptSocket);
                    }
                    else
                    {
                        // A socket that is not connected, or a connection to this node's own tag,
                        // is shut down and its receive arguments disposed.
                        CloseClientConnection(acceptSaea.AcceptSocket, null);
                        CloseEventAregByEvent(acceptSaea);
                    }
                }
                else
                {
                    // ConnectSocket was set but the connect reported an error, so the socket from
                    // the token is closed.
                    Socket socket = ((dynamic)token).socket as Socket;
                    CloseClientConnection(socket, null);
                    CloseEventAregByEvent(e);
                }
            }
            else
            {
                // OnConnectionFail receives e just before it is disposed, so handlers must use it
                // during the call and not keep it.
                if (OnConnectionFail != null)
                {
                    OnConnectionFail(this, e);
                }
                Socket socket = ((dynamic)token).socket as Socket;
                CloseClientConnection(socket, null);
                CloseEventAregByEvent(e);
                StatusLogDiagnostics.Instance.Write(EventType.Error, "数据同步配置项中的目标节点:" + e.RemoteEndPoint + "联接失败");
            }
        }
        #endregion

        #region 公用方法，用于服务器/客户端模式
        protected void StartReceive(SocketAsyncEventArgs e, Socket socket)
        {
            try
            {
                if (socket != null)
                {
                    // ReceiveAsync returns false when it completes synchronously, and then
                    // Completed is not raised, so the result is handled inline. Because
                    // ReceiveCompleted re-arms through this method, a run of synchronous
                    // completions nests on the same stack.
                    if (!e.AcceptSocket.ReceiveAsync(e))
                    {
                        ReceiveCompleted(socket, e);
                    }
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
                // The endpoint token lets CloseClientConnection also remove the receiver and its
                // point.
                CloseClientConnection(socket, e.UserToken.ToString());
                CloseEventAregByEvent(e);
            }
            catch (System.ObjectDisposedException err_one)
            {
                // Used in the log entry when the endpoint cannot be read from the disposed socket.
                string strERemoteEndPoint = "末获取";
                try
                {
                    strERemoteEndPoint = socket.RemoteEndPoint.ToString();
                }
                catch
                { }
                try
                {
                    // Any failure during this cleanup is ignored, so the exception below is still
                    // logged.
                    CloseClientConnection(e.AcceptSocket, e.UserToken.ToString());
                }
                catch
                {
                }
                LogProvider.Create().Write(EventType.Information, string.Format("数制同步 节点:{0}. StartReceive方法中,已经处理的异常{1}", strERemoteEndPoint, err_one));
            }
        }

        /// <summary>
        /// 接收数据处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ReceiveCompleted(object sender, SocketAsyncEventArgs e)
        {
            // Any socket error closes the connection and removes its bookkeeping in the final
            // else.
            if (e.SocketError == SocketError.Success)
            {
                //If BytesTransferred equals to zero, 
                //the communication has been disconnected by the remote.
                if (e.BytesTransferred == 0)
                {

                    // Zero bytes with success means the peer closed its side, so the local socket
                    // is closed and the arguments are disposed without re-arming.
                    if (e.AcceptSocket != null)
                    {
                        CloseClientConnection(e.AcceptSocket, e.UserToken.ToString());
                        CloseEventAregByEvent(e);
                    }

                }
                else
                {
                    try
                    {
                        string RemoteEndPoint = e.UserToken.ToString();

                        SyncReceiver receiver = null;
                        // An endpoint without a receiver gets a new one whose client point has no
                        // tag, and that point is passed to Add.
                        if (!SyncPointReceives.ContainsKey(RemoteEndPoint))
                        {
                            lock (LockSyncPointReceives)
                            {
                                receiver = new SyncReceiver()
                                {
                                    SyncPoint = new SyncPoint(e.AcceptSocket, null, SyncPointType.None, ConnectionModel.Client) { SocketArgs = e },
                                    ProtocolReceivedHandler = SyncProtocolProcess   //每个同步点接收时,协议处理使用相同方法进行处理
                                };
                                SyncPointReceives.Add(RemoteEndPoint, receiver);
                                Add(receiver.SyncPoint);
                            }
                        }
                        else
                        {
                            SyncPointReceives.TryGetValue(RemoteEndPoint, out receiver);
                        }

                        if (receiver != null)
                        {
                            // Copies only the bytes received in this completion, because the
                            // shared buffer is overwritten by the next receive.
                            byte[] tmpbuf = new byte[e.BytesTransferred];
                            Buffer.BlockCopy(e.Buffer, 0, tmpbuf, 0, tmpbuf.Length);
                            receiver.Receive(tmpbuf);
                            taskReceiver.Push(receiver);
                        }
                    }
                    catch (SocketException Socketerr)
                    {
                        // Socket errors during processing are logged as warnings; other exceptions
                        // pass through finally and propagate.
                        StatusLogDiagnostics.Instance.Write(EventType.Warning, Socketerr);
                    }
                    finally
                    {
                        // Re-arms the receive even after an exception, so one bad chunk does not
                        // stop reading on this connection.
                        StartReceive(e, e.AcceptSocket);
                    }
                }
            }
            else
            {
                CloseClientConnection(e.AcceptSocket, e.UserToken.ToString());
                CloseEventAregByEvent(e);
            }
        }
        /// <summary>
        /// 按事件中的SocketArgs字段关闭这个事件所有方法订阅
        /// </summary>
        private void CloseEventAregByEvent(SocketAsyncEventArgs socketargs)
        {
            // Null is ignored, so callers can pass a point's SocketArgs after it has been cleared.
            if (socketargs == null)
                return;
            try
            {
                // Removing a handler that was never attached has no effect, so both are removed
                // whichever one this instance used.
                socketargs.Completed -= ReceiveCompleted;
                socketargs.Completed -= ClientConnectionCompleted;
                socketargs.UserToken = null;
                // After Dispose, later use of these arguments throws ObjectDisposedException,
                // which the receive and close paths catch.
                socketargs.Dispose();
            }
            catch (NullReferenceException)
            {
            }
            catch (System.ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// 仅关闭连接
        /// 断开认为已经断开
        /// </summary>
        /// <param name="cursocket"></param>
        /// <param name="RemoteEndPoint">EndPoint.toString()</param>
        private void CloseClientConnection(Socket cursocket, string RemoteEndPoint)
        {
            try
            {
                // Shutdown, Close and Dispose are each guarded separately, so a failure in one
                // does not skip the next.
                cursocket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            catch (System.ObjectDisposedException)
            {
            }

            try
            {
                cursocket.Close();
            }
            catch (SocketException)
            {
            }
            catch (System.ObjectDisposedException)
            {
            }
            try
            {
                cursocket.Dispose();
            }
            catch (SocketException)
            {
            }
            catch (System.ObjectDisposedException)
            {
            }

            // Given an endpoint, the bookkeeping is also cleaned up: a tagged point goes through
            // Delete, and an untagged receiver is removed directly.
            if (!string.IsNullOrEmpty(RemoteEndPoint))
            {
                SyncReceiver sr;
                if (SyncPointReceives.TryGetValue(RemoteEndPoint, out sr))
                {
                    if (!string.IsNullOrEmpty(sr.SyncPoint.TagName))
                    {
                        // For client points, Delete calls back here with a null endpoint. That
                        // call only closes the socket, which stops the recursion.
                        Delete(sr.SyncPoint.TagName, false, sr.SyncPoint.ConnectionModel);
                    }
                    else
                    {
                        lock (SyncPointReceives)
                        {
                            SyncPointReceives.Remove(RemoteEndPoint);
                        }
                        sr.Dispose();
                        // Closes the receiver's socket again with a null endpoint; errors from
                        // closing an already closed socket are swallowed.
                        CloseClientConnection(sr.SyncPoint.SocketHandler, null);
                    }
                }
            }
        }
        #endregion

    }
}
