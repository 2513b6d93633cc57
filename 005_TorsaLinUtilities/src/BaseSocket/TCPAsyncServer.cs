/*
 * Accepts TCP connections on a background task and keeps one receive-side SocketAsyncEventArgs per
 * client in a dictionary keyed by the remote endpoint string and guarded by LockObject. Listen
 * binds and starts DoAcceptAsync, whose completion handler rents an args object from a concurrent
 * pool, stores the accepted socket in UserToken, starts a receive, registers the client and
 * re-arms the accept. Each receive that brings data goes to Handler, and then StartReceive posts
 * the next receive on the same args. A zero-byte read leads to CloseClientConnection, which
 * unregisters the client, closes its socket, returns the args to the pool and raises
 * OnClientClosed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using torsaLin.Logs;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;


namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    /// TCP服务端侦听模式:异步
    /// </summary>
    public class TCPAsyncServer
    {
        /// <summary>
        /// 用于侦听的Socket
        /// </summary>
        private Socket listenSocket = null;

        /// <summary>
        /// 缓冲区大小
        /// </summary>
        private int MaxBuffSize = 256000;

        /// <summary>
        /// 侦听连接传入的SocketAsync
        /// </summary>
        private SocketAsyncEventArgs listenSocketAsyncEventArgs = null;

        /// <summary>
        /// 连接的客户端链接字典类
        /// </summary>
        private Dictionary<string, SocketAsyncEventArgs> clients = new Dictionary<string, SocketAsyncEventArgs>();

        // Holds the number of current connections to the server.
        /// <summary>
        /// 当前连接的TCP客户端个数
        /// </summary>
        private int currentConnectionCount = 0;

        /// <summary>
        /// 当TCPClient连接后触发,这里没有传递客户端引用,可用侦听到的Socket的字段
        /// SocketAsyncEventArgs来标识客户端的唯一性或者身份判断
        /// </summary>
        public event EventHandler<SocketAsyncEventArgs> OnAccepted;

        /// <summary>
        /// 放置所有连接的TCPClientSocketAsyncEventArgs,可用根据显示操作呢
        /// </summary>
        public Dictionary<string, SocketAsyncEventArgs> Clients
        {
            // Returns the live dictionary itself, which the class changes under LockObject while
            // accepts and closes run.
            get { return clients; }
        }

        /*
         断开连接有3中情况.
         1.服务端主动断开请求.
         2.客户端主动断开请求.
         3.客户端或服务端断开的接受通知(异常情况)
         为做兼容处理加入服务端主动断开请求
         */

        /// <summary>
        /// 当TCPClient连接关闭后触发,可用可用侦听到的Socket的字段SocketAsyncEventArgs
        /// 来标识客户端的唯一性或者身份判断
        /// </summary>
        public event EventHandler<TCPAsyncServerCloseConnEventArgs> OnClientClosed;

        /// <summary>
        /// 处理TCPClient发给服务端的数据的函数
        /// </summary>
        public System.Action<SocketAsyncEventArgs, EndPoint> Handler { get; set; }


        /// <summary>
        /// 收数据的SocketAsyncEventArgs池
        /// 建立一个专有的队列,线程安全,后期无用可废弃
        /// </summary>
        private readonly ConcurrentQueue<SocketAsyncEventArgs> ReceiveSocketArgsPool = new ConcurrentQueue<SocketAsyncEventArgs>();

        /// <summary>
        /// 并发处理时锁定区域
        /// </summary>
        protected object LockObject = new object();

        /// <summary>
        /// 当前连接数量
        /// </summary>
        public int CurrentConnectionCount
        {
            get { return currentConnectionCount; }
        }


        /// <summary>
        /// 监听指定的TCP端口
        /// </summary>
        /// <param name="port">监听的端口</param>
        /// <param name="ipAddress">监听的IP地址源</param>
        public void Listen(int port, IPAddress ipAddress = null)
        {
            // Created once, with both its initial and its maximum count set to MaxTerminalCount.
            if (SemaphoreAccepted == null)
                SemaphoreAccepted = new Semaphore(CoreConfig.Create().MaxTerminalCount,
                    CoreConfig.Create().MaxTerminalCount);


            // With no address given, the socket binds every local IPv4 interface, since the socket
            // is InterNetwork.
            ipAddress = ipAddress == null ? IPAddress.Any : ipAddress;

            listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // ReuseAddress is set before Bind so the port can be bound again while earlier
            // connections on it still linger.
            listenSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

            // Bind, Listen and the first accept run on a task, so Listen returns before binding,
            // and a bind failure is only logged and never thrown to the caller.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    listenSocket.Bind(new IPEndPoint(ipAddress, port));

                    // At most 20 pending connections wait in the backlog before the accept loop
                    // takes them.
                    listenSocket.Listen(20);
                }

                catch (Exception e)
                {
                    LogProvider.Create().Write(EventType.Error,
                        string.Format("{0},邦定[ sock.tcp://{1} ]监听时出错,端口可能已经补占用。{2}", 100,
                            new IPEndPoint(ipAddress, port),
                            e));
                    return;
                }
                // Passing null makes DoAcceptAsync create the single shared accept args.
                DoAcceptAsync(null);
                LogProvider.Create().Write(EventType.Information,
                    string.Format("{0},启动[ sock.tcp://{1} ]监听。", 100,
                        new IPEndPoint(ipAddress, port)));
            });
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        /// <returns>成功退出</returns>
        public bool Stop()
        {
            KeyValuePair<string, SocketAsyncEventArgs>[] snapshot;
            lock (LockObject) { snapshot = clients.ToArray(); }
            foreach (KeyValuePair<string, SocketAsyncEventArgs> keyValuePair in snapshot)
            {
                try
                {
                    Socket soc = keyValuePair.Value.UserToken as Socket;
                    soc.Close();
                    Interlocked.Decrement(ref currentConnectionCount);
                }
                catch
                {
                }
            }
            listenSocket.Close();
            return true;
        }

        /// <summary>
        /// 关闭客户端连接
        /// </summary>
        /// <param name="ep">被关闭连接的目标IP地址</param>
        /// <returns>成功退出</returns>
        public bool CloseClient(IPEndPoint ep)
        {
            SocketAsyncEventArgs socketAsyncEventArgse;
            string key = ep.ToString();
            lock (LockObject) { Clients.TryGetValue(key, out socketAsyncEventArgse); }
            if (socketAsyncEventArgse != null)
            {
                CloseClientConnection(socketAsyncEventArgse, key);
                return true;
            }
            return false;
        }


        /// <summary>
        /// With null, this creates the one accept args and hooks its Completed handler; otherwise
        /// it clears the previous AcceptSocket so the next accept gets a new socket. When
        /// AcceptAsync finishes synchronously it returns false and Completed does not fire, so the
        /// handler is called directly, and that handler calls back here. Once Stop has closed the
        /// listener, the resulting exceptions end the accept loop with a trace line.
        /// </summary>
        protected void DoAcceptAsync(SocketAsyncEventArgs args)
        {
            if (args == null)
            {
                args = listenSocketAsyncEventArgs = new SocketAsyncEventArgs();
                listenSocketAsyncEventArgs.Completed += listenSocketAsyncEventArgs_Completed;
            }
            else
            {
                args.AcceptSocket = null;
            }

            try
            {
                if (!listenSocket.AcceptAsync(listenSocketAsyncEventArgs))
                {
                    listenSocketAsyncEventArgs_Completed(listenSocket, listenSocketAsyncEventArgs);
                }
            }
            catch (SocketException)
            {
                Trace.WriteLine("TCPAsyncServer监听服务已经停止....");
            }
            catch (ObjectDisposedException)
            {
                Trace.WriteLine("TCPAsyncServer无法访问已经释放对象的监听服务....");
            }
        }

        /// <summary>
        /// Handles one finished accept. Over the limit, the new socket is placed on a rented args
        /// and closed at once, which also returns the args to the pool and raises OnClientClosed.
        /// Otherwise a receive is started, the client is registered and OnAccepted receives the
        /// accept args, not the receive args. The handler ends by re-arming the accept.
        /// </summary>
        protected void listenSocketAsyncEventArgs_Completed(object sender, SocketAsyncEventArgs e)
        {
            if (e.AcceptSocket != null)
            {
                SocketAsyncEventArgs readEventArgs = RentReveiveSocketArgs();
                // For example, with MaxTerminalCount 100 and 100 registered clients, the 101st
                // socket is closed without any read.
                if (currentConnectionCount >= CoreConfig.Create().MaxTerminalCount)
                {
                    readEventArgs.UserToken = e.AcceptSocket;
                    CloseClientConnection(readEventArgs);
                }
                else
                {
                    try
                    {
                        readEventArgs.UserToken = e.AcceptSocket;

                        // A false return means the data is already in readEventArgs and Completed
                        // will not fire, so the receive handler runs here.
                        if (!e.AcceptSocket.ReceiveAsync(readEventArgs))
                        {
                            //同步接收
                            IO_ReceiveComleted(e.AcceptSocket, readEventArgs);
                        }
                        lock (LockObject)
                        {
                            try
                            {
                                // If a synchronous zero-byte read above has already closed the
                                // socket, RemoteEndPoint throws ObjectDisposedException, which is
                                // swallowed, and the client is not registered.
                                if (e.AcceptSocket.RemoteEndPoint != null)
                                {
                                    clients.Add(e.AcceptSocket.RemoteEndPoint.ToString(), readEventArgs);
                                    Interlocked.Increment(ref currentConnectionCount);
                                }
                            }
                            catch (ObjectDisposedException)
                            {
                            }
                        }

                        if (OnAccepted != null)
                        {
                            OnAccepted(this, e);
                        }
                    }
                    catch (SocketException)
                    {
                        CloseClientConnection(readEventArgs);
                    }
                }
            }
            DoAcceptAsync(e);
        }


        /// <summary>
        /// 开始处理接收数据
        /// </summary>
        /// <param name="e">SocketAsyncEventArgs</param>
        private void StartReceive(SocketAsyncEventArgs e)
        {
            if (e.UserToken == null)
                return;

            var soc = e.UserToken as Socket;
            if (soc == null)
            {
                return;
            }
            if (soc.Connected)
            {
                try
                {
                    if (!soc.ReceiveAsync(e))
                    {
                        Task.Factory.StartNew(() => IO_ReceiveComleted(soc, e));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogProvider.Create().Write(EventType.Error, "TCPAsyncServer.StartReceive　方法执行失败。错误：" + ex);
                    CloseClientConnection(e, isGaveBack: false);
                }
            }
            else
            {
                CloseClientConnection(e);
            }
        }

        /// <summary>
        /// Socket接收完成时调用
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">SocketAsyncEventArgs</param>
        private void IO_ReceiveComleted(object sender, SocketAsyncEventArgs e)
        {
            try
            {
                if (e.SocketError == SocketError.Success && e.BytesTransferred > 0)
                {
                    //do your job for process the receive data
                    //如果处理数据花费了很长时间,则这里建议把数据拷出来后起一个线程来负责处理
                    //千万不要在这里处理数据,决对影响性能
                    ProcessReceive(e);
                }
                else
                {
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
            StartReceive(e);
        }

        /// <summary>
        /// 关闭客户端连接
        /// </summary>
        /// <param name="e">SocketAsyncEventArgs</param>
        /// <param name="ep">客户端IP地址</param>
        /// <param name="isGaveBack">是否放置到池</param>
        private void CloseClientConnection(SocketAsyncEventArgs e, string ep = null, bool isGaveBack = true)
        {
            if (e.UserToken == null && string.IsNullOrEmpty(ep))
                return;
            var soc = e.UserToken as Socket;
            if (soc == null && string.IsNullOrEmpty(ep))
            {
                return;
            }

            IPEndPoint iep = null;
            try
            {
                // soc is null when only ep was given, and the NullReferenceException is caught so
                // that case falls through to parsing ep.
                iep = (IPEndPoint) soc.RemoteEndPoint;
            }
            catch (NullReferenceException)
            {
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }

            IPEndPoint ip = null;
            if (iep != null)
            {
                // Copied into a new IPEndPoint, so the event carries its own instance.
                ip = new IPEndPoint(iep.Address, iep.Port);
            }
            else
            {
                if (!string.IsNullOrEmpty(ep))
                {
                    ip = new IPEndPoint(IPAddress.Parse(ep.Split(':')[0]), int.Parse(ep.Split(':')[1]));
                }
            }

            lock (LockObject)
            {
                if (ip != null)
                {
                    if (clients.ContainsKey(ip.ToString()))
                    {
                        clients.Remove(ip.ToString());
                        Interlocked.Decrement(ref currentConnectionCount);
                    }
                }
            }

            if (soc == null)
                return;
            try
            {
                // Shuts down both directions before Close; on a socket that is already
                // disconnected or disposed this throws, and the error is ignored.
                soc.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }

            try
            {
                soc.Close();
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }

            if (isGaveBack)
            {
                GivebackReceiveSocketArgs(e);
            }

            if (OnClientClosed != null)
            {
                OnClientClosed(this, new TCPAsyncServerCloseConnEventArgs(ip));
            }
        }

        /// <summary>
        /// Socket接收到数据时调用
        /// </summary>
        /// <param name="e">SocketAsyncEventArgs</param>
        protected void ProcessReceive(SocketAsyncEventArgs e)
        {
            if (Handler != null)
            {
                var soc = e.UserToken as Socket;
                if (soc == null)
                {
                    return;
                }
                Handler(e, soc.RemoteEndPoint);
            }
        }

        private Semaphore SemaphoreAccepted;

        /// <summary>
        /// 初始化接受数据池
        /// </summary>
        private void InitReceiveSocketArgsPool()
        {
            // Fills the pool with twice MaxTerminalCount args, each with its own buffer: 100
            // terminals give 200 args and 200 × 256000 = 51,200,000 bytes of buffers.
            for (int i = 0; i < CoreConfig.Create().MaxTerminalCount*2; i++)
            {
                ReceiveSocketArgsPool.Enqueue(CreateReceiveSocketArgs());
            }
        }

        /// <summary>
        /// 创建一个新的SocketAsyncEventArgs并配置相关属性
        /// </summary>
        /// <returns>SocketAsyncEventArgs</returns>
        private SocketAsyncEventArgs CreateReceiveSocketArgs()
        {
            // Each args gets a separate buffer, and its Completed event is wired to
            // IO_ReceiveComleted once here and stays wired across every reuse from the pool.
            SocketAsyncEventArgs ar = new SocketAsyncEventArgs();
            byte[] b = new byte[MaxBuffSize];
            ar.SetBuffer(b, 0, b.Length);
            ar.Completed += IO_ReceiveComleted;
            return ar;
        }

        /// <summary>
        /// 租借一个SocketAsyncEventArgs
        /// </summary>
        /// <returns>SocketAsyncEventArgs</returns>
        private SocketAsyncEventArgs RentReveiveSocketArgs()
        {
            SocketAsyncEventArgs args;
            if (ReceiveSocketArgsPool.TryDequeue(out args))
            {
                return args;
            }

            args = CreateReceiveSocketArgs();
            return args;
        }

        /// <summary>
        /// 清理数据并将SocketAsyncEventArgs放回缓池
        /// </summary>
        /// <param name="e">SocketAsyncEventArgs</param>
        private void GivebackReceiveSocketArgs(SocketAsyncEventArgs e)
        {
            // Clearing UserToken drops the closed socket, so a later rent starts with no client
            // attached.
            e.UserToken = null;
            if (e != null) ReceiveSocketArgsPool.Enqueue(e);
        }
    }


    /// <summary>
    /// 定义TCPAsyncServerCloseConnEventArgs类
    /// </summary>
    public class TCPAsyncServerCloseConnEventArgs : EventArgs
    {
        /// <summary>
        /// TCPAsyncServerCloseConnEventArgs构造函数
        /// </summary>
        /// <param name="ep">关闭连接的地址</param>
        public TCPAsyncServerCloseConnEventArgs(EndPoint ep)
        {
            ClosedEndPoint = ep;
        }


        /// <summary>
        /// 关闭连接的地址
        /// </summary>
        public EndPoint ClosedEndPoint { get; protected set; }
    }
}
