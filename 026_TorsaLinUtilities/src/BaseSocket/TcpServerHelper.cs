/*
 * Runs an asynchronous TCP listener that serves at most a fixed number of clients, each through a
 * prepared AsyncUserToken whose receive args carry a slice of a shared buffer pool. Init must run
 * after the constructor and before Start, because it creates the connection semaphore, fills the
 * token pool and stores the callbacks. Start binds on its own thread and blocks until that thread
 * has finished. After that, accepts re-arm themselves, and each one takes a semaphore slot and a
 * pooled token that moves into Clients. Received bytes are appended to the token's DataQueue and
 * passed on through Func. Closing a client notifies with its serial, frees the slot and returns
 * the token to the pool.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using torsaLin.Logs;

namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    ///     TCP异步SOCKET服务端辅助类
    /// </summary>
    public class TCPServerHelper
    {
        private readonly int v_MaxConnections;
        private readonly int v_ReciveBufferSize;
        /// <summary>
        /// Counts free connection slots. StartAccept takes one before every accept and
        /// CloseClientSocket gives one back, so no more than v_MaxConnections accepts are
        /// outstanding or served.
        /// </summary>
        private Semaphore m_maxNumberAcceptedClients;
        /// <summary>
        /// Signalled by the listener thread after bind and listen succeed or fail, which releases
        /// the caller blocked in Start.
        /// </summary>
        private readonly ManualResetEvent wiat = new ManualResetEvent(false);
        /// <summary>
        /// Number of listeners bound so far; only the first one gets ReuseAddress.
        /// </summary>
        private int listen_Count;

        /// <summary>
        /// Changed only through Interlocked; in this class it is read only for log text.
        /// </summary>
        private int numCurrentConnection;
        private string Service_IP_Address;
        private readonly BufferManager BufferPool;
        private readonly AsyncUserTokenPool ClientPool;

        /// <summary>
        ///     在线客户端列表
        /// </summary>
        public readonly List<AsyncUserToken> Clients;

        /// <summary>
        ///     监听表
        /// </summary>
        private List<Socket> _socketListeners;

        /// <summary>
        ///     下一流程环节
        /// </summary>
        private Action<AsyncUserToken> Func;
        /// <summary>
        /// 通知
        /// </summary>
        private Action<object> Notify;
 
        #region 初始化

        /// <summary>
        /// The buffer pool is given MaxConnections × ReciveBufferSize × 2 bytes in total, with
        /// ReciveBufferSize per receive. For example, 100 × 4096 × 2 gives 819200 bytes. These
        /// buffers exist before Init hands them to the tokens.
        /// </summary>
        public TCPServerHelper(int MaxConnections, int ReciveBufferSize)
        {
            v_MaxConnections = MaxConnections;
            v_ReciveBufferSize = ReciveBufferSize;
            Service_IP_Address = string.Empty;
            ClientPool = new AsyncUserTokenPool(v_MaxConnections);
            Clients = new List<AsyncUserToken>(v_MaxConnections);
            BufferPool = new BufferManager(v_MaxConnections*v_ReciveBufferSize*2, v_ReciveBufferSize);
            BufferPool.InitBuffer();
        }

        /// <summary>
        /// Each token's Serial and its receive args' UserToken get the same number, counting down
        /// from v_MaxConnections to 1. ProcessReceive and CloseClientSocket find the token in
        /// Clients by that number. The capacity value goes to every token's constructor and
        /// defaults to 10 × 1024 × 1024.
        /// </summary>
        public virtual void Init(Action<AsyncUserToken> action, Action<object> notify, int capacity = 10*1024*1024)
        {
            /**
             * 最大缓冲区大小：
             * 终端 最大 10K
             * 网关包体最大 512K
             * 网关发送命令包体 最大 2M
             * 最大帧体: 8M
             * */
            Func = action;
            Notify = notify;
            // Starts with every slot free, one per prepared token.
            m_maxNumberAcceptedClients = new Semaphore(v_MaxConnections, v_MaxConnections);
            for (int i = v_MaxConnections; i > 0; i--)
            {
                var token = new AsyncUserToken(capacity)
                {
                    Serial = i,
                    ReciveEventArgs = new SocketAsyncEventArgs()
                };
                token.ReciveEventArgs.Completed += ReciveHandler_Completed;
                token.ReciveEventArgs.UserToken = i;
                // Each receive args object keeps its own slice for its whole life, so received
                // bytes sit there only until ProcessReceive copies them out.
                BufferPool.SetBuffer(token.ReciveEventArgs);
                ClientPool.Push(token);
            }
        }

        #endregion

        #region 启动监听

        /// <summary>
        /// Start blocks until the listener thread sets wiat. A bind failure is logged on that
        /// thread and not thrown here, so Start returns normally even when listening failed.
        /// </summary>
        public void Start(IPAddress Address, int Port)
        {
            // Replaced on every call, so Stop closes only the listeners from the latest Start.
            _socketListeners = new List<Socket>();
            Service_IP_Address = "sock.tcp://" + Address + ":" + Port.ToString(CultureInfo.InvariantCulture);
            wiat.Reset();
            var point = new IPEndPoint(Address, Port);
            var th = new Thread(StartLiten) {Priority = ThreadPriority.Highest};
            th.Start(point);
            LogProvider.Create().Write(EventType.Info,
                string.Format("{0},启动[ sock.tcp://{1} ]监听。",
                    100, point));
            wiat.WaitOne();
        }

        private void StartLiten(object point)
        {
            if (point == null)
                return;
            try
            {
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream,
                    ProtocolType.Tcp);
                lock (_socketListeners)
                {
                    _socketListeners.Add(socket);
                }
                //运行服务多次启动
                if (listen_Count == 0)
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind((IPEndPoint) point);
                socket.Listen(10);
                listen_Count++;
                // Arms the first accept. Later accepts are re-armed from ProcessAccept with the
                // same args object.
                StartAccept(socket, null);
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Info,
                    string.Format("{0},启动监听失败,{1}.",
                        100, ex.Message));
            }
            // Set outside the try, so Start is released on success and on failure alike.
            wiat.Set();
        }

        private void StartAccept(Socket listenSocket, SocketAsyncEventArgs acceptEventArg)
        {

            // The first call builds the args and stores the listening socket in UserToken, so
            // ProcessAccept knows which listener to re-arm.
            if (acceptEventArg == null)
            {
                acceptEventArg = new SocketAsyncEventArgs();
                acceptEventArg.Completed += AcceptEventArg_Completed;
                acceptEventArg.UserToken = listenSocket;
            }
            else
            {
                // Clearing the previous client's socket lets the same args be reused, because
                // AcceptAsync rejects an args object that still holds a connected AcceptSocket.
                acceptEventArg.AcceptSocket = null;
            }
            // Blocks the calling thread while all slots are taken, until CloseClientSocket
            // releases one.
            m_maxNumberAcceptedClients.WaitOne();
            try
            {
                bool willRaiseEvent = listenSocket.AcceptAsync(acceptEventArg);
                // A synchronous completion raises no Completed event, so it is handled here.
                // ProcessAccept then calls StartAccept again on the same stack.
                if (!willRaiseEvent)
                {
                    ProcessAccept(acceptEventArg); 
                }
            }
            catch (ObjectDisposedException)
            {
                LogProvider.Create().Write(EventType.Error,
               "TCP监听关闭时引起的一个已经处理异常. listenSocket.AcceptAsync(acceptEventArg);"  ); 
                //TCP监听关闭时引起的一个已经处理异常 
            }
        }

        private void AcceptEventArg_Completed(object sender, SocketAsyncEventArgs e)
        {
            ProcessAccept(e);
        }

        private void ProcessAccept(SocketAsyncEventArgs e)
        {
            try
            {
                Interlocked.Increment(ref numCurrentConnection);
                LogProvider.Create().Write(EventType.Info,
                    string.Format("{0},服务[{1}],客户端 [ {2} ] 接入.[ {3} ]客户端在线",
                        101,
                        Service_IP_Address, e.AcceptSocket.RemoteEndPoint,
                        numCurrentConnection));
                // The popped token already carries its buffer slice and the serial that lookups
                // use.
                var client = ClientPool.Pop();
                client.Handler = e.AcceptSocket;
                // ProcessReceive checks this socket to decide whether to post the next receive.
                client.ReciveEventArgs.AcceptSocket = e.AcceptSocket;
                client.LastReceiveTime = DateTime.Now;
                lock (Clients)
                {
                    Clients.Add(client);
                }

                bool willRaiseEvent = e.AcceptSocket.ReceiveAsync(client.ReciveEventArgs);
                if (!willRaiseEvent)
                {
                    ProcessReceive(client.ReciveEventArgs);
                }
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Fail, ex);
            }
            // Re-armed whether or not handling succeeded, so one failing client does not stop
            // further accepts.
            StartAccept(e.UserToken as Socket, e);
        }

        private void ReciveHandler_Completed(object sender, SocketAsyncEventArgs e)
        {
            ProcessReceive(e);
        }
        
        #endregion

        #region 数据接收解包

        private void ProcessReceive(SocketAsyncEventArgs e)
        {
            if (e.SocketError == SocketError.Success)
            {
                // A successful receive of zero bytes means the peer has closed its side.
                if (e.BytesTransferred > 0)
                {
                    var client = Clients.Find(p => p.Serial == (int) e.UserToken);
                    if (client != null) //判定是否已经断开
                    {
                        // The bytes are copied out because the next receive, posted below,
                        // overwrites the same slice. Func runs after the lock is released, on the
                        // completing thread, and no new receive is posted until it returns.
                        var data = new byte[e.BytesTransferred];
                        Array.Copy(e.Buffer, e.Offset, data, 0, e.BytesTransferred);
                        lock (client.DataQueue)
                        {
                            client.DataQueue.AddRange(data);
                        }
                        //触发转发过程
                        Func(client);
                    }
                }
                else
                {
                    CloseClientSocket(e);
                    return;
                }
                if (e.AcceptSocket != null && e.AcceptSocket.Connected)
                {
                    // Re-posts on the same args, so each client always has exactly one receive
                    // pending.
                    bool willRaiseEvent = e.AcceptSocket.ReceiveAsync(e);

                    // A synchronous completion is processed right away through recursion.
                    if (!willRaiseEvent)
                        ProcessReceive(e);
                }
                else
                {
                    CloseClientSocket(e);
                }
            }
            else
            {
                CloseClientSocket(e);
            }

        }
        #endregion

        #region 关闭连接

        /// <summary>
        /// Closes every client socket and returns its token to the pool, then closes all listeners
        /// and logs any listener error.
        /// </summary>
        public void Stop()
        {
            lock (Clients)
            {
                foreach (var client in Clients)
                {
                    try
                    {
                        client.Handler.Close();
                    }
                    finally
                    {
                        ClientPool.Push(client);
                    }
                }
            }
            // Start was never called, so there are no listeners to close.
            if (_socketListeners == null) return;
            foreach (var sock in _socketListeners)
            {
                try
                {
                    sock.Close();
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Fail,
                        string.Format("{0},服务[{1}]错误:{2}",
                            1001, Service_IP_Address, ex.Message));
                }
            }
        }

        /// <summary>
        /// Notify receives the serial before the lookup, so it fires even when the client was
        /// already removed.
        /// </summary>
        private void CloseClientSocket(SocketAsyncEventArgs e)
        {
            var seq = (int) e.UserToken;
            if (Notify!=null)
                Notify(seq);
            var client = Clients.Find(p => p.Serial == seq);
            // A token that is no longer in Clients returns here, so the counter and semaphore are
            // not adjusted twice for it.
            if (client == null) return;
            if (client.Handler != null)
            {
                if (client.Handler.Connected)
                {
                    try
                    {
                        // Shutting down the send side before Close lets the peer read an end of
                        // stream.
                        client.Handler.Shutdown(SocketShutdown.Send);
                    }
                    catch (Exception ex)
                    {
                        LogProvider.Create().Write(EventType.Fail, ex);
                    }
                    client.Handler.Close();
                }
            }
            Interlocked.Decrement(ref numCurrentConnection);
            // Frees the slot so that a StartAccept blocked on a full server can accept again.
            m_maxNumberAcceptedClients.Release();
            LogProvider.Create().Write(EventType.Info,
                string.Format("{0},服  务[{1}],客户端退出.[ {2} ]客户端在线",
                    101, Service_IP_Address, numCurrentConnection));
            ClientPool.Push(client);
            lock (Clients)
            {
                Clients.RemoveAll(p => p.Serial == seq);
            }
        }

        #endregion

       
    }
}
