/*
 * Accepts TCP clients and keeps one ClientInfo per remote endpoint in a concurrent dictionary
 * keyed by the endpoint's string form. On accept, it builds a TargetConnection in server mode,
 * gives it the accepted socket and pairs it with a TCPReceiver. Incoming bytes are copied into
 * that receiver, and the receiver is queued on a shared TaskReceiverProtocolResolve whose
 * background tasks split and parse them. When the listener reports a closed client, or a new
 * client arrives on an endpoint already in the dictionary, CloseConnection removes the entry,
 * closes its TargetConnection and stops its receiver's parsing on a separate task.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using torsaLin.Logs;
using TorsaLin.Utilities;
using TorsaLin.Utilities.BaseSocket;

namespace TorsaLin.Forward.Connection
{
    /// <summary>
    /// 转发服务-支持多目标服务端
    /// Client-Server模式的服务端等待连接
    /// 直接的目标发送数据会直接被同一个目
    /// 标的设备所接收（这里我们叫它目标客户
    /// 端,使用Client-Server模式服务端）
    /// 采用Server-Client模式
    /// 接收器：
    /// 　　TargetConnection.SendMessage(data);接收器
    ///     TargetConnection.ReceiveMessage(data);发送器
    ///     外部主机请使用ForwardServer发送
    /// Client-Server模式服务端ForwardServer成功接收客户端
    /// 的连接后需要继续实例化TargetClient对像。一旦TargetClient
    /// 实例化成功，Server-Client模式中的服务器ForwardClient则发
    /// 来对TargetClient对像的连接,通过TargetClient.ServerAccept
    /// 方法可以把连接同步向Server-Client模式中的服务器ForwardClient
    /// </summary>
    public class ForwardServer
    {
        /// <summary>
        /// 接收线程客户端连接
        /// </summary>
        private TCPAsyncServer server = null;
        /// <summary>
        /// 转发任务
        /// </summary>
        TaskReceiverProtocolResolve ResolveReceiveTask = new TaskReceiverProtocolResolve();
        /// <summary>
        /// 连接到目标服务器
        /// </summary>
        private ConcurrentDictionary<string, ClientInfo> conns = new ConcurrentDictionary<string, ClientInfo>();
        
        /// <summary>
        /// 接收连接的客户端集合-每个客户端单独建立一个数据转发通道，必须可以中断
        /// </summary>
        public ConcurrentDictionary<string, ClientInfo> ClientConns { get { return conns; } }
        /// <summary>
        /// 等待客户端连接
        /// </summary>
        /// <param name="port"></param>
        public void Start(int port)
        {
            // EnsureInitialized runs the factory only while server is still null. A later Start
            // call, even with another port, therefore does nothing.
            LazyInitializer.EnsureInitialized(ref server,  () =>
            {
                server = new TCPAsyncServer();
                server.Listen(port);
                server.OnAccepted += server_OnAccepted;
                //利用目标客户端直接安排数据接收
                server.Handler = ReceiveData;
                server.MaxBuffSize = 1024 * 1024;
                //客户端关闭了连接后情况对应的资源
                server.OnClientClosed += server_OnClientClosed;
                // The shared parse loops start here, once with the listener, because every
                // client's receiver is pushed onto this one TaskReceiverProtocolResolve.
                StartReceiveParseThread();
                return server;
            });
        }
        /// <summary>
        /// 启动接收转发线程
        /// </summary>
        protected void StartReceiveParseThread()
        {
            ResolveReceiveTask.Start();
        }

        /// <summary>
        /// 接收成功后的委托
        /// </summary>
        /// <remarks>客户端是ClientInfo实例对像</remarks>
        public Action<ClientInfo> OnAccepted { get; set; }
        /// <summary>
        /// 请求客户端的连接
        /// </summary>
        /// <param name="e"></param>
        /// <param name="ep"></param>
        public void ReceiveData(SocketAsyncEventArgs e, EndPoint ep)
        {
            //连接的客户端，发来了数据
            //获取此客户端
            var epkey = ep.ToString();
            // Data from an endpoint with no entry, or whose entry has no receiver, is dropped.
            conns.TryGetValue(epkey, out ClientInfo con);
            // The receiver is pushed on every received chunk, so it can sit in the parse queue
            // several times. Later copies find its byte queue empty and are skipped there.
            if (con != null && con.Receiver != null)
            {
                // Only BytesTransferred bytes from offset 0 are copied into a new array, so the
                // receiver holds its own array rather than the event-args buffer.
                byte[] data = new byte[e.BytesTransferred];
                Buffer.BlockCopy(e.Buffer, 0, data, 0, data.Length);
                //做多目标时必须开启任务处理-采用任务队列的方式进行接收解析处理，中间不可阻塞
                con.Receiver.Receive(data);

                //在客户端模式中会主动由更高权限的(ForwardClient)的进行解析
                //在服务端模式中得无条件的开启接收解析协议(线程队列队列操作不应该存在阻塞问题)-中级以上程序员必须了解的队列转换。
                //接收解析使用CPU计算处理下一批中的协议类型更高效。
                ResolveReceiveTask.Push(con.Receiver);
            }
        }

        private void server_OnAccepted(object sender, SocketAsyncEventArgs e)
        {
            TargetConnection tarClient = new TargetConnection(TargetConnType.Single) { ConnModel = TargetConnModel.Server};
            // A null AcceptSocket leaves nothing to register, so the accept event is ignored.
            if (e.AcceptSocket != null)
            {
                var ep = (EndPoint)(IPEndPoint)null;
                try
                {
                    // Reading RemoteEndPoint can throw on a socket that is no longer usable. In
                    // that case the socket goes to CloseSoketDispather for its delayed shutdown,
                    // close and dispose stages.
                    ep = e.AcceptSocket.RemoteEndPoint;
                    tarClient.TargetEndPoint = (IPEndPoint)ep;
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Error, $"类型:{GetType().Name},Accept新客户端连接时出现问题:{ex}");
                    //可以回收了此Soket了
                    CloseSoketDispather.Instance.Push(e.AcceptSocket);
                    return;
                }

                // A null endpoint returns without registering the client, and this path does not
                // pass the socket to the close dispatcher.
                if (ep == null)
                {
                    return;
                }

                // EpKey must equal ep.ToString(), because ReceiveData and CloseConnection look
                // entries up by that string.
                ClientInfo info = new ClientInfo()
                {
                    Ep = ep,
                    EpKey = ep.ToString(),
                    Receiver = new TCPReceiver() { TargetConnection = tarClient },
                    Socket = e.AcceptSocket,
                    TarClient = tarClient
                };
                //安排好连接
                tarClient.ServerAccept(e.AcceptSocket);
                //保存一个连接
                if (!conns.TryAdd(info.EpKey, info))
                {
                    //同一EndPoint的旧连接尚未移除，先关闭旧连接再保存新连接
                    CloseConnection(ep);
                    // A client reconnecting from the same address and port before its old entry
                    // was removed lands here. The old TargetConnection is closed and its receiver
                    // stopped, then the new ClientInfo takes the key.
                    conns[info.EpKey] = info;
                }
                //如果客户端有加入的，做委托通道委托
                if (OnAccepted != null)
                {
                    // OnAccepted fires only after the entry is in the dictionary, so a handler can
                    // already find this client through ClientConns.
                    OnAccepted(info);
                }
            }
        }

        /// <summary>
        /// 通知外部此客户端异常关闭了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void server_OnClientClosed(object sender, TCPAsyncServerCloseConnEventArgs e)
        {
            // A close reported by the listener uses the same path as a direct CloseConnection
            // call.
            CloseConnection(e.ClosedEndPoint);
        }

        /// <summary>
        /// 关闭客户端
        /// </summary>
        /// <param name="closedEndPoint"></param>
        public void CloseConnection(EndPoint closedEndPoint)
        {
            if (closedEndPoint != null)
            {
                // Only the call that actually removes the entry goes on, so a second close for the
                // same endpoint returns early.
                conns.TryRemove(closedEndPoint.ToString(), out ClientInfo con);
                if (con == null)
                {
                    return;
                }
                //关闭此终端客户端
                con.TarClient.Close();
                if (con.Receiver != null)
                {
                    // StopParseProtocol runs on its own task, so the close event and the accept
                    // path are not held up while parsing stops.
                    Task.Factory.StartNew(() =>
                    {
                        con.Receiver.StopParseProtocol();
                    });
                }
            }
        }

        /// <summary>
        /// 客户端的数据连接对像
        /// </summary>
        public class ClientInfo
        {
            /// <summary>
            /// 客户端连接
            /// </summary>
            private TargetConnection _tarClient;

            /// <summary>
            /// 客户端(服务器只是用Soket)
            /// </summary>
            private Socket _socket;

            /// <summary>
            /// 接收器
            /// </summary>
            private TCPReceiver _receiver;

            /// <summary>
            /// 客户端连接的EndPoint
            /// </summary>
            private EndPoint _ep;
            /// <summary>
            /// 连接的EndPoint的Key
            /// </summary>
            private string _epKey;

            /// <summary>
            /// 1、客户端连接对像，CLient-Server时作服务端提供连接的客户端对像
            /// </summary>
            public TargetConnection TarClient { get => _tarClient; set => _tarClient = value; }
            /// <summary>
            /// 2、Client-Server时作服务端提供连接的客户端的Socket对像
            /// </summary>
            public Socket Socket { get => _socket; set => _socket = value; }
            /// <summary>
            /// 3、CLient-Server时作服务端提供的接收器
            /// </summary>
            public TCPReceiver Receiver { get => _receiver; set => _receiver = value; }
            /// <summary>
            /// 客户端连接的EndPoint
            /// </summary>
            public EndPoint Ep { get => _ep; set => _ep = value; }      
            /// <summary>
            /// 连接的EndPoint的Key
            /// </summary>
            public string EpKey { get => _epKey; set => _epKey = value;}
        }
    }
}
