/*
 * Wraps one TCP socket to a target and sends and receives through it. In client mode it connects
 * out itself; in server mode it is handed an already accepted socket. ClientConn opens the socket
 * and starts a receive loop: StartReceiveData posts a ReceiveAsync, and IoReceiveComleted copies
 * each chunk out to OnReceived before posting the next receive. Receive SocketAsyncEventArgs
 * objects are pooled on a stack and carry a ConnState that names the socket they belong to, so a
 * late completion from an old socket does not close a newer one. Sends go out on the socket
 * directly or through a delegate, chosen by ConnType.
 */
using System;
using TorsaLin.Utilities.BaseSocket;
using System.Net.Sockets;
using System.Net;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using torsaLin.Logs;
namespace TorsaLin.Forward.Connection
{
    public class TargetConnection : ITargetConnection
    {
        /// <summary>
        /// Used only for sends in Single mode.
        /// </summary>
        AsyncSocketSendHelper sendHelper = new AsyncSocketSendHelper();

        #region  接收数据时使用的  SocketArgs

        /// <summary>
        /// Pool of reusable receive args. Each args created here already has IoReceiveComleted
        /// attached to Completed, so pooled args need no new subscription.
        /// </summary>
        ConcurrentStack<SocketAsyncEventArgs> ReceiveSocketArgsPool = new ConcurrentStack<SocketAsyncEventArgs>();


        /// <summary>
        /// 内部连接的状态
        /// </summary>
        internal class ConnState
        {
            /// <summary>
            /// 远程Point
            /// </summary>
            public string RemoteEndPoint { get; set; }
            /// <summary>
            /// 负责接收数据的SocketAsyncEventArgs
            /// </summary>
            public SocketAsyncEventArgs SocketArgs { get; set; }
            /// <summary>
            /// Socket对象
            /// </summary>
            public Socket SocketHandler { get; set; }

        }
        /// <summary>
        /// 返回接收数据时的 Args 
        /// </summary>
        /// <param name="state"></param>
        internal void GaveBakcReceiveArgs(ConnState state)
        {
            // Detaches the state from its socket and returns its args to the pool. Null state is
            // ignored, so callers can pass the result of a failed cast.
            if (state == null)
                return;
            state.RemoteEndPoint = null;
            state.SocketHandler = null;
            GivebackReceiveSocketArgs(state.SocketArgs);
            state.SocketArgs = null;
        }
        protected virtual SocketAsyncEventArgs CreateReceiveSocketArgs()
        {
            SocketAsyncEventArgs ReceiveArgs = new SocketAsyncEventArgs();
            //绑定接收数据处理函数
            ReceiveArgs.Completed += IoReceiveComleted;
            return ReceiveArgs;
        }
        protected virtual SocketAsyncEventArgs RentReveiveSocketArgs()
        {
            SocketAsyncEventArgs args;
            // Reuses a pooled args when one is available, otherwise builds a new one. The caller
            // must set UserToken and a buffer before receiving.
            return ReceiveSocketArgsPool.TryPop(out args) ? args : CreateReceiveSocketArgs();
        }
        protected virtual void GivebackReceiveSocketArgs(SocketAsyncEventArgs e)
        {
            if (e != null)
            {
                // Clearing UserToken detaches the args from its old connection before it is
                // reused.
                e.UserToken = null;
                ReceiveSocketArgsPool.Push(e);
            }
        }

        #endregion


        public TargetConnection(TargetConnType conType= TargetConnType.Single)
        {
            this.ConnType = conType;
        }
        /// <summary>
        /// 连接到目标的节点
        /// </summary>
        public IPEndPoint TargetEndPoint { get; set; }

        /// <summary>
        /// 上次收到目标的数据的时间,判断是否还在正常接收数据
        /// </summary>
        public DateTime LastHeartbeatTime { get; set; }
        /// <summary>
        /// 上次连接时,连接的时间
        /// </summary>
        public DateTime ConnectdTime { get; set; }


        /// <summary>
        /// 当连接或服务被连接时出现
        /// </summary>
        public event EventHandler OnConnedOrAccepted;
        /// <summary>
        /// 是否已经连接到了第三方数据处理节点 
        /// 如果用不上请设置为True
        /// </summary>
        public bool StateReady { get; set; }

        volatile Socket _socket = null;//接受管道所使用的通信实例对象
        public Socket Socket
        {
            get
            {
                return _socket;
            }
            private set { _socket = value; }
        }
        /// <summary>
        /// 连接类型
        /// </summary>
        public TargetConnType ConnType { get; set; }
        /// <summary>
        /// 连接模式
        /// </summary>
        public TargetConnModel ConnModel { get; set; }
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data"></param>
        public virtual void Send(byte[] data)
        {
            // Both checks throw NotSupportedException rather than returning, so callers must catch
            // it whenever the link may be down.
            if (Socket == null)
            {
                throw new NotSupportedException("请先初始化连接,并且正确连接到第三方服务器");
            }
            if (!Socket.Connected)
            {
                throw new NotSupportedException("当前连接模式已经断开时无法进行发送操作.");
            }
            switch (ConnType)
            {
                case TargetConnType.Single:
                    // Single mode sends straight on the socket. The other modes pass the data and
                    // this connection to their delegates, and an unset delegate throws
                    // NullReferenceException.
                    sendHelper.SendToAsync(Socket, data);
                    break;
                case TargetConnType.WebService:
                    WebServiceSendHandler(data,this);
                    break;
                case TargetConnType.Multiply:
                    MultiplySendHandler(data, this);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 以WebService 模式的发送数据操作
        /// </summary>
        public Action<byte[], ITargetConnection> WebServiceSendHandler { get; set; }
        /// <summary>
        /// 多线程模式
        /// </summary>
        public Action<byte[], ITargetConnection> MultiplySendHandler { get; set; }

        /// <summary>
        /// 已经收到数据时出现
        /// </summary>
        public Action<ITargetConnection, byte[]> OnReceived { get; set; }

        /// <summary>
        /// 当前为服务端,响应某个链接
        /// </summary>
        /// <param name="socket"></param>
        public bool ServerAccept(Socket socket)
        {
            // Server mode only. A disconnected socket triggers Close on the current one and
            // returns false; a connected socket replaces Socket and raises OnConnedOrAccepted. No
            // receive loop is started here.
            if (this.ConnModel == TargetConnModel.Client)
            {
                throw new NotSupportedException("客户端模式,不支持以服务端模式操作");
            }
            if (socket != null)
            {
                if (!socket.Connected)
                {
                    Close();
                    return false;
                }
                this.Socket = socket;

                if (OnConnedOrAccepted != null)
                {
                    OnConnedOrAccepted(this, EventArgs.Empty);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 当前为为客户端时才可用,接条连接第三方的服务
        /// </summary>
        /// <returns></returns>
        public bool ClientConn()
        {
            if (this.ConnModel == TargetConnModel.Server)
            {
                throw new NotSupportedException("服务端模式,不支持以客户端模式连接操作");
            }
            // A disconnected old socket is closed first, which also raises OnClose.
            if (Socket != null && !Socket.Connected)
            {
                Close();
            }
            Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            try
            {
                // Blocking connect. A refusal or timeout throws into the catch, which hands the
                // new socket to CloseSoketDispather, clears Socket and returns false.
                Socket.Connect(TargetEndPoint);//阻塞的连接

                SocketAsyncEventArgs ioState = RentReveiveSocketArgs();
                // The state records which socket this receive belongs to. It is later compared
                // with Socket to decide whether a close applies to the current connection.
                ConnState state = new ConnState();
                state.RemoteEndPoint = Socket.RemoteEndPoint.ToString();
                state.SocketHandler = Socket;
                state.SocketArgs = ioState;
                //保存当前连接的状态
                ioState.UserToken = state;

                //设置好接收数据所使用的缓冲区
                byte[] _receiveBuffer = new byte[1024 * 1024 * 1];
                // Each successful connect allocates a fresh 1 MiB buffer, so one receive returns
                // at most that many bytes.
                ioState.SetBuffer(_receiveBuffer, 0, _receiveBuffer.Length);

                // The first receive is posted from a pool task, so this method returns without
                // waiting for it.
                Task.Factory.StartNew(() => { StartReceiveData(ioState); });

                if (OnConnedOrAccepted != null)
                {
                    OnConnedOrAccepted(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                CloseSoketDispather.Instance.Push(Socket);
                Socket = null;
                LogProvider.Create().Write(EventType.WARN, String.Format("连接{0},sokcet对像时出现异常:{1}", TargetEndPoint, ex));
                return false;
            }

            return true;
        }
        /// <summary>
        /// 关闭连接
        /// </summary>
        public bool Close()
        {
            
            // Always returns true. The current Socket, which may be null, goes to
            // CloseSoketDispather, and OnClose is raised before the reference is cleared, so
            // handlers still see the old Socket.
            CloseSoketDispather.Instance.Push(Socket);
            if ( OnClose!=null)
            {
                OnClose(this, EventArgs.Empty);
            }
          
            Socket = null;
            return true;
        }

        /// <summary>
        /// 当前是重新连接的次数
        /// </summary>
        public int ReConnected { get; set; }
        /// <summary>
        /// 下次再行连接远程服务的时间 
        /// </summary>
        public DateTime NextConnTime { get; set; }
        /// <summary>
        /// 用户自定义的参数
        /// </summary>
        public object UserToKen { get; set; }
        /// <summary>
        /// 获取心跳检查字节信息
        /// </summary>
        public Func<byte[]> GetHeartbeat { get; set ; }
        /// <summary>
        ///客户端与所有端点断开连接时出现
        /// </summary>
        public event EventHandler OnClose;


        /// <summary>
        /// 通知接收数据
        /// </summary>
        public virtual void StartReceiveData(SocketAsyncEventArgs e)
        {
            
            ConnState state = (e.UserToken as ConnState);
            if (state != null)
            {
                try
                {
                    // ReceiveAsync returns false when it finished synchronously; Completed will
                    // not fire then, so the handler is called directly. Repeated synchronous
                    // completions therefore recurse through these two methods on one thread.
                    if (!state.SocketHandler.ReceiveAsync(e))
                    {
                        IoReceiveComleted(this, e);
                    }
                }
                catch (Exception ex)
                {
                    //服务端模式连接到的对像完或出现异常,需要关闭当前Socket,客户端模式只需要关闭数据
                    Socket failedSocket = state.SocketHandler;
                    // Close runs only if the failing socket is still the current one, so an error
                    // on a replaced socket leaves the new connection open.
                    GaveBakcReceiveArgs(state);
                    if (failedSocket == Socket)
                    {
                        Close();
                    }
                    LogProvider.Create().Write(EventType.WARN, String.Format("节点:{0},接收数据时出现问题:{1}", this.TargetEndPoint, ex));
                }
            }
        }
        /// <summary>
        /// IO接收完成后要处理的工作(请不要占用此线程过长时间)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void IoReceiveComleted(Object sender, SocketAsyncEventArgs e)
        {
            // Zero bytes means the peer closed the connection or the receive produced no data; any
            // positive count is a data chunk.
            if (e.BytesTransferred > 0)
            {
                //拷贝接收到的数据.(对方发的数据有多大就接收多大)
                var buff = new byte[e.BytesTransferred];//
                // Copies exactly the received count from offset 0, matching the offset passed to
                // SetBuffer, so OnReceived gets its own array that survives reuse of the buffer.
                System.Buffer.BlockCopy(e.Buffer, 0, buff, 0, buff.Length);
                //通知数据到达事件
                if (OnReceived != null)
                {
                    OnReceived(this, buff);
                }
            }
            else
            {
                // The args go back to the pool before the close decision. A missing token is
                // treated as the current connection, so it closes.
                ConnState closedState = e.UserToken as ConnState;
                Socket closedSocket = closedState != null ? closedState.SocketHandler : null;
                GaveBakcReceiveArgs(closedState);
                //只有结束的是当前连接时才关闭,旧连接结束不影响已重新建立的连接
                if (closedState == null || closedSocket == Socket)
                {
                    Close();
                }
                return;
            }
            // After a data chunk, the same args and buffer are reused for the next receive, as
            // long as the args still carries its state.
            ConnState token = e.UserToken as ConnState;
            if (token != null )
            {
                //继续为这个客户端提供服务
                StartReceiveData(e);
            }

        }
    }
}
