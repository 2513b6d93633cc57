/*
 * Receives UDP datagrams on one local IPv4 endpoint and hands each to the Handler delegate. Open
 * binds a datagram socket and, from a thread-pool item, posts three independent receive loops,
 * each with its own SocketAsyncEventArgs and buffer. Every completion passes non-empty datagrams
 * to Handler and then posts the next receive on the same args, so each loop keeps going until
 * posting throws. Dispose shuts down and disposes the listening socket once.
 */
namespace TorsaLin.Utilities.BaseSocket
{
    using torsaLin.Logs;
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    /// <summary>
    /// UDP服务器公共的辅助类（封装一个完整的udp)
    /// </summary>
    public class UDPAsyncServer
    {

        /// <summary>
        /// Server監聽Socket
        /// </summary>
        Socket _listeningSocket;
        /// <summary>
        /// 服务监听的端口号
        /// </summary>
        int _port = 0;
        /// <summary>
        /// Called with the completed args and the sender's endpoint; up to three calls can run at
        /// once, and the args buffer is reused as soon as the call returns, so data must be copied
        /// out inside it.
        /// </summary>
        public System.Action<SocketAsyncEventArgs, EndPoint> Handler { get; set; }
        public System.Net.Sockets.Socket ListeningSocket
        {
            get
            {
                return _listeningSocket;
            }
        }

        /// <summary>
        /// 服务监听的端口号（只读)
        /// </summary>
        public int Port
        {
            get
            {
                return _port;
            }
            protected set
            {
                _port = value;
            }
        }


        /// <summary>
        /// 数据接收缓冲区的大小（设置接收缓冲区的大小，当处于运行中，不能设置，否则抛出异常)
        /// </summary>
        public int ReceiveMaxBuffSize
        {
            get
            {
                return receiveMaxBuffSize;
            }
            set
            {
                // The size is read when each receive args is built during Open, so it can only
                // change while ISRuning is false; Dispose clears ISRuning again.
                if (!ISRuning)
                {
                    receiveMaxBuffSize = value;
                }
                else
                {
                    //服务器运行中不能修改缓冲区大小
                    throw new NotSupportedException("在运行中不能进行绥冲区大小设置");
                }

            }
        }
        int receiveMaxBuffSize = 2048;

        IPAddress ipAddress;

        /// <summary>
        /// 服务绑定的IP地址
        /// </summary>
        public IPAddress IpAddress
        {
            get
            {
                return ipAddress;
            }
            protected set
            {
                ipAddress = value;
            }
        }

        /// <summary>
        /// 构造函数（ip地址和端口号）
        /// </summary>
        /// <param name="_ipAddress">ip地址</param>
        /// <param name="BindPort">端口号</param>
        public UDPAsyncServer(IPAddress _ipAddress, int BindPort)
        {
            IpAddress = _ipAddress;
            Port = BindPort;
        }
        /// <summary>
        /// 构造函数（端口号）
        /// </summary>
        /// <param name="bindPort">端口号</param>
        public UDPAsyncServer(int bindPort)
        {
            IpAddress = IPAddress.Any;
            Port = bindPort;
        }

        public string ServerName { get; set; }

        public bool ISRuning { get; protected set; }
        /// <summary>
        /// 启动服务器
        /// </summary>
        public void Open()
        {
            StartListen();
            // ISRuning is set only after binding succeeds; if Bind throws, the flag stays false.
            ISRuning = true;
        }



        /// <summary>
        /// Start Listening
        /// </summary>
        private void StartListen()
        {
            //create the socket which listens for incoming connections
            System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            IPEndPoint localEP = new IPEndPoint(IpAddress, Port);

            //绑定IP端点
            try
            {
                socket.Bind(localEP);
                socket.DontFragment = true;
            }
            catch
            {
                socket.Dispose();
                throw;
            }
            if (_listeningSocket != null)
            {
                _listeningSocket.Dispose();
            }
            _listeningSocket = socket;

            // The three receives are posted from a pool thread so Open returns right after
            // binding; each call starts its own loop, allowing up to three datagrams to be in
            // progress together.
            ThreadPool.UnsafeQueueUserWorkItem((o) =>
            {
                RevleReceive();
                RevleReceive();
                RevleReceive();
            }, null);
        }


        protected void RevleReceive()
        {
            SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();

            // The array holds ReceiveMaxBuffSize * 20 bytes but only the first ReceiveMaxBuffSize
            // bytes are offered to the socket; with the default 2048, a 40960-byte array backs a
            // 2048-byte receive window.
            socketEventArg.SetBuffer(new byte[ReceiveMaxBuffSize * 20], 0, ReceiveMaxBuffSize);

            socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(IO_ReceiveComleted);

            // ReceiveFromAsync needs an endpoint of the socket's address family here; on
            // completion it holds the sender's address.
            socketEventArg.RemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);


            if (socketEventArg.UserToken == null)
            {
                // Each receive args carries its own StateObjectPool, built from CoreConfig's
                // MaxTerminalCount times three and 2048.
                socketEventArg.UserToken = new StateObjectPool(CoreConfig.Create().MaxTerminalCount * 3, 2048);
            }

            StartReceive(socketEventArg);

        }


        /// <summary>
        /// Starts receiving
        /// </summary>
        /// <param name="socketArgs">socket async event args : _receiveOverlap</param>
        private void StartReceive(SocketAsyncEventArgs socketArgs)
        {
            try
            {

                //start receiving until error occur
                while (!_listeningSocket.ReceiveFromAsync(socketArgs))
                {
                    HandleCompleted(socketArgs);
                }

            }
            catch (System.Exception ex)
            {
                // If posting throws, the error is logged and no further receive is posted on these
                // args.
                torsaLin.Logs.LogProvider
                    .Create()
                    .Write(EventType.Fail, "UDPAsyncServer.StartReceive(object state)　方法执行失败。错误：" + ex);
            }
        }


        private void IO_ReceiveComleted(object sender, SocketAsyncEventArgs e)
        {
            HandleCompleted(e);
            StartReceive(e);
        }

        private void HandleCompleted(SocketAsyncEventArgs e)
        {
            try
            {
                // Failed or empty receives are dropped without reaching Handler, and exceptions
                // from Handler are logged, but in every case the next receive is posted on the
                // same args.
                if (e.SocketError == SocketError.Success && e.BytesTransferred > 0)
                {

                    ProcessReceive(e);

                }
            }
            catch (System.Exception ex)
            {
                torsaLin.Logs.LogProvider
                    .Create()
                    .Write(EventType.Fail, "UDPServerHelper.BeginRecive（）　方法执行失败。错误：" + ex);
            }
        }

        private void ProcessReceive(SocketAsyncEventArgs e)
        {
            EndPoint rEp = e.RemoteEndPoint;
            if (Handler != null)
            {
                Handler(e, rEp);
            }
        }


        /// <summary>
        /// 获取销毁标记
        /// </summary>
        public bool IsDisposed { get { return _isDisposed; } }
        bool _isDisposed = false;

        ~UDPAsyncServer()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            ISRuning = false;
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            // The flag makes Dispose idempotent; only an explicit Dispose call, not the finalizer,
            // shuts down and disposes the socket.
            if (_isDisposed)
                return;
            _isDisposed = true;

            if (disposing)
            {
                if (_listeningSocket != null)
                {
                    try
                    {
                        _listeningSocket.Shutdown(SocketShutdown.Both);
                    }
                    catch (SocketException)
                    {
                    }
                    _listeningSocket.Dispose();
                }
            }
        }



    }

}
