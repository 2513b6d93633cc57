/*
 * Runs a TCP listener that accepts connections one at a time through a single reusable accept
 * argument object. Each accepted socket gets a pooled receive argument object with its own buffer
 * and a chain of receives that lasts until the peer sends zero bytes or the socket drops. Accepted
 * clients are tracked in a dictionary keyed by the remote endpoint string, guarded by LockObject,
 * alongside an interlocked connection counter. Received data goes to the Handler delegate, and
 * connects and disconnects are reported through OnAccepted and OnClientClosed. Listen must run
 * before Stop, which closes the listening socket that Listen creates.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using torsaLin.Logs;

namespace TorsaLin.Utilities.BaseSocket
{
    public class TCPAsyncServer
    {
        /// <summary>
        /// tcp服务侦听控制句柄
        /// </summary>
        private Socket listenSocket = null;

        /// <summary>
        /// 读取数据最大缓冲区
        /// </summary>
        private int maxBuffSize = 256000;

        /// <summary>
        ///  侦听连接的数据包实例
        /// </summary>
        private SocketAsyncEventArgs listenSocketAsyncEventArgs = null;

        /// <summary>
        /// 当前连接的客户端终端
        /// </summary>
        private Dictionary<string, SocketAsyncEventArgs> clients = new Dictionary<string, SocketAsyncEventArgs>();

        /// <summary>
        /// 当前并发连接数
        /// </summary>
        private int currentConnectionCount = 0;

        /// <summary>
        /// Created once, by the first Listen call, with the MaxTerminalCount value from CoreConfig
        /// as both its initial and maximum count.
        /// </summary>
        private Semaphore SemaphoreAccepted;

        /// <summary>
        /// 保存多线程锁定对象
        /// </summary>
        protected object LockObject = new object();

        /// <summary>
        /// 消息接收的缓冲池
        /// </summary>
        private readonly ConcurrentStack<SocketAsyncEventArgs> ReceiveSocketArgsPool = new ConcurrentStack<SocketAsyncEventArgs>();

        /// <summary>
        /// 每个接收包的最大字节数
        /// </summary>
        public int MaxBuffSize { get => maxBuffSize; set => maxBuffSize = value; }

        /// <summary>
        /// 连接接收后通知
        /// </summary>
        public event EventHandler<SocketAsyncEventArgs> OnAccepted;

        /// <summary>
        /// 终端连接和连接的原始数据包信息
        /// </summary>
        public Dictionary<string, SocketAsyncEventArgs> Clients { get => clients; }

        /// <summary>
        /// 连接关闭后通知
        /// </summary>
        public event EventHandler<TCPAsyncServerCloseConnEventArgs> OnClientClosed;

        /// <summary>
        /// 处理消息的委托对象
        /// </summary>
        public Action<SocketAsyncEventArgs, EndPoint> Handler { get; set; }

        /// <summary>
        /// 当前并发连接数
        /// </summary>
        public int CurrentConnectionCount => currentConnectionCount;

        /// <summary>
        /// 异步侦听
        /// </summary>
        /// <param name="port">侦听的端口</param>
        /// <param name="ipAddress">侦听的网卡标识</param>
        public void Listen(int port, IPAddress ipAddress = null)
        {
            if (SemaphoreAccepted == null)
            {
                SemaphoreAccepted = new Semaphore(CoreConfig.Create().MaxTerminalCount, CoreConfig.Create().MaxTerminalCount);
            }

            // A null address means listening on every IPv4 interface, which matches the
            // InterNetwork family of the socket created next.
            ipAddress = ipAddress == null ? IPAddress.Any : ipAddress;
            listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // ReuseAddress lets the port be bound again while sockets from an earlier run still
            // linger on it.
            listenSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listenSocket.Bind(new IPEndPoint(ipAddress, port));
            // The backlog of 20 is how many pending connections the operating system queues before
            // they are accepted.
            listenSocket.Listen(20);
            // The accept loop is started on the thread pool so Listen returns at once; passing
            // null makes DoAcceptAsync create and wire the shared accept argument object.
            ThreadPool.QueueUserWorkItem(o => {
                DoAcceptAsync(null);
                LogProvider.Create().Write(EventType.Information, $"{100},启动[ sock.tcp://{new IPEndPoint(ipAddress, port)} ]监听。");
            });
        }

        /// <summary>
        /// 停止侦听，返回成功标志
        /// </summary>
        /// <returns></returns>
        public bool Stop()
        {
            KeyValuePair<string, SocketAsyncEventArgs>[] copy;
            // A snapshot is taken under the lock because closing sockets makes their receives
            // complete, and those completions remove entries from clients through
            // CloseClientConnection.
            lock (LockObject) { copy = clients.ToArray(); }
            for (int p = 0; p < copy.Length; p++)
            {
                var key = copy[p];
                // Per-socket exceptions are swallowed so one failing client does not stop the
                // remaining clients and the listener from being closed.
                try
                {
                    var socket = key.Value.UserToken as Socket;
                    socket.Close();
                    Interlocked.Decrement(ref currentConnectionCount);
                }
                catch { }
            }
            listenSocket.Close();
            return true;
        }

        /// <summary>
        /// 关闭指定的客户端连接
        /// </summary>
        /// <param name="ep"></param>
        /// <returns></returns>
        public bool CloseClient(IPEndPoint ep)
        {
            SocketAsyncEventArgs client = null;
            string address = ep.ToString();
            lock (LockObject) { Clients.TryGetValue(address, out client); }
            // The address string is passed along so CloseClientConnection can still find and
            // remove the entry when the socket's RemoteEndPoint can no longer be read.
            if (client != null)
            {
                //关闭连接
                CloseClientConnection(client, address);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 接收连接请
        /// </summary>
        protected void DoAcceptAsync(SocketAsyncEventArgs args)
        {
            // The first call creates the shared accept argument object and attaches the completion
            // handler once; later calls get that same object back from the handler.
            if (args == null)
            {
                args = listenSocketAsyncEventArgs = new SocketAsyncEventArgs();
                listenSocketAsyncEventArgs.Completed += listenSocketAsyncEventArgs_Completed;
            }
            else
            {
                // AcceptSocket is cleared so the next AcceptAsync creates a fresh socket for the
                // new connection instead of reusing the one just handed out.
                args.AcceptSocket=null;
            }
            // A SocketException or ObjectDisposedException here, as after Stop closes the
            // listening socket, ends the accept loop with only a trace line.
            try
            {
                // A false return means the accept finished synchronously and Completed will not be
                // raised, so the handler is called directly; together with the handler's closing
                // call to DoAcceptAsync this forms the accept loop.
                if (!listenSocket.AcceptAsync(listenSocketAsyncEventArgs))
                    listenSocketAsyncEventArgs_Completed(listenSocket, listenSocketAsyncEventArgs);
            }catch(SocketException)
            { Trace.WriteLine("TCPAsyncServer监听服务已经停止...."); }
            catch (ObjectDisposedException)
            { Trace.WriteLine("TCPAsyncServer无法访问已经释放对象的监听服务...."); }
        }

        /// <summary>
        /// 进数据接收处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void listenSocketAsyncEventArgs_Completed(object sender, SocketAsyncEventArgs e)
        {
            // A null AcceptSocket means nothing was accepted, so the code goes straight to
            // re-arming the accept.
            if (e.AcceptSocket != null)
            {
                var receiveArgs = RentReveiveSocketArgs();
                // Over the limit, the new socket is closed at once; because it was never added to
                // clients, CloseClientConnection only shuts it, returns the argument object to the
                // pool and raises OnClientClosed.
                if (currentConnectionCount >= CoreConfig.Create().MaxTerminalCount)
                {
                    receiveArgs.UserToken = e.AcceptSocket;
                    CloseClientConnection(receiveArgs);
                }
                else
                {
                    try
                    {
                        receiveArgs.UserToken = e.AcceptSocket;
                        // The first receive is started before the client is registered under the
                        // lock; a synchronous completion runs IO_ReceiveComleted on this thread
                        // first.
                        if (!e.AcceptSocket.ReceiveAsync(receiveArgs))
                        {
                            IO_ReceiveComleted(e.AcceptSocket, receiveArgs);
                        }
                        //接收后的通知
                        lock (LockObject)
                        {
                            try
                            {
                                // Reading RemoteEndPoint throws ObjectDisposedException if the
                                // socket was already closed, for example by that first receive
                                // seeing zero bytes, and the client is then not registered or
                                // counted.
                                if (e.AcceptSocket.RemoteEndPoint != null)
                                {
                                    clients.Add(e.AcceptSocket.RemoteEndPoint.ToString(), receiveArgs);
                                    Interlocked.Increment(ref currentConnectionCount);
                                }
                            }
                            catch (ObjectDisposedException)
                            {
                                //这个终端可能已经是连接过的终端，但连接已经断开
                            }
                        }
                        //接收远程的连接通知
                        OnAccepted?.Invoke(this, e);
                    }
                    catch (SocketException)
                    {
                        CloseClientConnection(receiveArgs);
                    }
                }
            }
            // The accept is re-armed whatever happened above, so one failed connection does not
            // stop the listener.
            DoAcceptAsync(e);
        }

        /// <summary>
        /// 处理回调，主要接收服务的连续调用问题
        /// </summary>
        /// <param name="e"></param>
        private void StartReceive(SocketAsyncEventArgs e)
        {
            // A missing token is the state GivebackReceiveSocketArgs leaves behind, so a returned
            // pool object stops here.
            if (e.UserToken == null)
                return;
            Socket ep = e.UserToken as Socket;
            if (ep == null)
                return;
            if (ep.Connected)
            {
                try
                {
                    // A synchronous completion is handed to a new task instead of being called
                    // directly, so a run of immediate receives does not keep nesting
                    // IO_ReceiveComleted and StartReceive on one stack.
                    if (!ep.ReceiveAsync(e))
                        Task.Factory.StartNew(() => IO_ReceiveComleted(ep, e));
                }
                catch (InvalidOperationException ex)
                {
                    LogProvider.Create().Write(EventType.Error, $"TCPAsyncServer.StartReceive　方法执行失败。错误：{ex}");
                    CloseClientConnection(e);
                }
            }
            else
            {
                // A socket that no longer reports Connected is handled as a closed client.
                CloseClientConnection(e);
            }
        }

        /// <summary>
        /// IO接收数据回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IO_ReceiveComleted(object sender, SocketAsyncEventArgs e)
        {
            try
            {
                //收到数据，将异步请求转由同步处理的ＰＯＯＬ方式处理
                if (e.SocketError == SocketError.Success && e.BytesTransferred > 0)
                {
                    ProcessReceive(e);
                }
                else
                {
                    // Zero bytes means the peer closed the connection or the operation was
                    // aborted; any other failure that still reports bytes falls through to
                    // StartReceive, which closes the client if the socket is no longer connected.
                    if (e.BytesTransferred == 0)
                    {
                        CloseClientConnection(e);
                        return;
                    }
                }
            }
            catch (SocketException ex)
            {
                throw ex;
            }

            //必须的持续接收新信息方式；
            //　　在上两层传递了Socket的情况下，直接在接收整个数据后就进行下一个调用，但
            //    是，在没有传递的情况下，上一Socket和下一个数据包的第一Socket参数地址是一样的
            //    但据块的数据是重新开始，所以，必须在数据处理完成后进行新的回调
            StartReceive(e);
        }

        /// <summary>
        /// 关闭终端的连接
        /// </summary>
        /// <param name="e"></param>
        private void CloseClientConnection(SocketAsyncEventArgs e,string ep=null)
        {
            // The client can be identified by the socket in UserToken, by the endpoint string, or
            // by both; with neither there is nothing to remove or close.
            if (e.UserToken == null && string.IsNullOrEmpty(ep))
                return;
            Socket s = e.UserToken as Socket;
            if (s == null && string.IsNullOrEmpty(ep))
                return;
            //如果对象已经释放则不会访问与Disponse有关的对象
            //如Socket不能访问远程连接对象，该属性已经释放解构
            IPEndPoint endpoint = null;
            // The read fails with NullReferenceException when there is no socket, or with a socket
            // or disposal error when it is closed; endpoint then stays null and the string is used
            // instead.
            try
            {
                endpoint = (IPEndPoint)s.RemoteEndPoint;
            }
            catch (NullReferenceException) { }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            IPEndPoint copyEndPoint = null;
            if (endpoint != null)
            {
                // A new IPEndPoint is built from the address and port so the closed event carries
                // its own endpoint object rather than the socket's property.
                copyEndPoint = new IPEndPoint(endpoint.Address, endpoint.Port);
            }
            else
            {
                // 如果远程终点已经为空，则通过字符串来获注远程终点以进行正常的状态通知
                if (!string.IsNullOrEmpty(ep))
                {
                    copyEndPoint = new IPEndPoint(IPAddress.Parse(ep.Split(':')[0]), int.Parse(ep.Split(':')[1]));
                }
            }
            lock (LockObject)
            {
                //移除对终端的引用
                if (copyEndPoint != null)
                {
                    // The counter is decremented only when an entry is actually removed, so a
                    // second close for the same endpoint string leaves it unchanged.
                    if (clients.ContainsKey(copyEndPoint.ToString()))
                    {
                        clients.Remove(copyEndPoint.ToString());
                        Interlocked.Decrement(ref currentConnectionCount);
                    }
                }
            }
            //释放该引用对象
            if (s == null)
                return;
            try
            {
                // Shutdown comes before Close, and both ignore socket and disposal errors because
                // the socket may already be closed by another path.
                s.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            try
            {
                // After the socket is closed, the argument object goes back to the pool and
                // OnClientClosed fires with the rebuilt endpoint, which can be null if neither the
                // socket nor the string supplied one.
                s.Close();
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            //释放连接的资源
            GivebackReceiveSocketArgs(e);
            //触发终端已经断开的事件，通知程序终端断开，清除显示或文件处理等
            OnClientClosed?.Invoke(this, new TCPAsyncServerCloseConnEventArgs(copyEndPoint));
        }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="e"></param>
        protected void ProcessReceive(SocketAsyncEventArgs e)
        {
            // Handler receives the argument object itself; the data is e.Buffer from e.Offset for
            // e.BytesTransferred bytes, and that buffer is overwritten by the next receive.
            if (Handler != null)
            {
                Socket s = e.UserToken as Socket;
                if (s == null)
                    return;
                Handler(e, s.RemoteEndPoint);
            }
        }

        #region 缓冲池相关代码

        /// <summary>
        /// 初始化消息接收池、供接收消息数据
        /// </summary>
        private void InitReceiveSocketArgsPool()
        {
            // Pre-fills the pool with twice the MaxTerminalCount value from CoreConfig.
            for (int p = 0; p < CoreConfig.Create().MaxTerminalCount * 2; p++)
            {
                ReceiveSocketArgsPool.Push(CreateReceiveSocketArgs());
            }
        }

        /// <summary>
        /// 创建数据包实例
        /// </summary>
        /// <returns></returns>
        private SocketAsyncEventArgs CreateReceiveSocketArgs()
        {
            SocketAsyncEventArgs arg = new SocketAsyncEventArgs();
            // The buffer size is read at creation time, so changing MaxBuffSize affects only
            // argument objects created afterwards.
            byte[] buffer = new byte[MaxBuffSize];
            arg.SetBuffer(buffer, 0, buffer.Length);
            // Every argument object made here reports its completions to IO_ReceiveComleted, which
            // is what keeps each client's receive chain going.
            arg.Completed += IO_ReceiveComleted;
            return arg;
        }

        /// <summary>
        /// 从池中租借一个数据包实例
        /// 如果无可用数据包，则创建新的
        /// </summary>
        /// <returns></returns>
        private SocketAsyncEventArgs RentReveiveSocketArgs()
        {
            SocketAsyncEventArgs e;
            // When the pool is empty a new object is created; it is pushed back on return, so the
            // pool can hold more objects than it started with.
            return ReceiveSocketArgsPool.TryPop(out e) ? e : CreateReceiveSocketArgs();
        }

        /// <summary>
        /// 把数据包返回到接收缓冲池
        /// </summary>
        /// <param name="e"></param>
        private void GivebackReceiveSocketArgs(SocketAsyncEventArgs e)
        {
            // The token is cleared so that a later StartReceive holding this object returns at
            // once instead of touching the old socket.
            e.UserToken = null;
            if (e != null) ReceiveSocketArgsPool.Push(e);
        }
        #endregion 缓冲池相关代码
    }
}
