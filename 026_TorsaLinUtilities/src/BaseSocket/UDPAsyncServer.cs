/*
 * Runs a UDP listener with three receives in flight at once, each on its own SocketAsyncEventArgs
 * that re-posts itself after every datagram. Open binds the socket, queues the three receives on a
 * thread-pool thread and marks the server running, after which ReceiveMaxBuffSize can no longer
 * change. Each datagram is passed to Handler with the sender's endpoint inside the completion,
 * before the same args and buffer are posted again. Dispose shuts down and disposes the socket
 * once; the finalizer path leaves the socket alone.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using torsaLin.Logs;

namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    ///     UDP异步消息监听服务
    /// </summary>
    public class UDPAsyncServer
    {
        public Action<SocketAsyncEventArgs, EndPoint> Handler { get; set; }
        public String ServerName { get; set; }
        private Socket _listeningSocket;
        private int _port; //接收消息的端口
        private IPAddress ipAddress;

        /// <summary>
        ///     监听到的Socket对象
        /// </summary>
        public Socket ListeningSocket
        {
            get { return _listeningSocket; }
        }

        /// <summary>
        ///     监听到的端口
        /// </summary>
        public int Port
        {
            get { return _port; }
            protected set { _port = value; }
        }

        /// <summary>
        ///     接收缓冲区大小
        /// </summary>
        private int receiveMaxBuffSize = 2048;

        public int ReceiveMaxBuffSize
        {
            get { return receiveMaxBuffSize; }
            set
            {
                // RevleReceive reads this value when it sizes buffers, so it has to be set before
                // Open.
                if (!ISRuning)
                {
                    receiveMaxBuffSize = value;
                }
                else
                {
                    throw new NotSupportedException("在运行中不能进行绥冲区大小设置");
                }
            } //必须在未启动时设置
        }

        /// <summary>
        ///     监听的地址
        /// </summary>
        public IPAddress IpAddress
        {
            get { return ipAddress; }
            protected set { ipAddress = value; }
        }

        public UDPAsyncServer(IPAddress _ipAddress, int BindPort)
        {
            IpAddress = _ipAddress;
            Port = BindPort;
        }

        public UDPAsyncServer(int bindPort)
        {
            IpAddress = IPAddress.Any;
            Port = bindPort;
        }

        /// <summary>
        ///     是否已经是运行中
        /// </summary>
        public bool ISRuning { get; protected set; }

        /// <summary>
        ///     启动服务
        /// </summary>
        public void Open()
        {
            StartListen();
            ISRuning = true;
        }

        /// <summary>
        ///     创建socket监听
        /// </summary>
        private void StartListen()
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            var ep = new IPEndPoint(IpAddress, Port);
            try
            {
                socket.Bind(ep);
                socket.DontFragment = true;
            }
            catch
            {
                socket.Dispose();
                throw;
            }
            _listeningSocket = socket;
            // Three independent receive chains let up to three datagrams be handled at the same
            // time.
            ThreadPool.UnsafeQueueUserWorkItem(o =>
            {
                RevleReceive();
                RevleReceive();
                RevleReceive();
            }, null);
        }

        protected void RevleReceive()
        {
            var receiveSaea = new SocketAsyncEventArgs();
            // Allocates ReceiveMaxBuffSize × 20 bytes but exposes only the first
            // ReceiveMaxBuffSize of them; at the default that is 40960 allocated and 2048 used. A
            // longer datagram completes with an error and is skipped.
            receiveSaea.SetBuffer(new byte[ReceiveMaxBuffSize*20], 0, ReceiveMaxBuffSize);
            receiveSaea.Completed += IO_ReceiveComleted;
            // ReceiveFromAsync requires RemoteEndPoint to be set, and each completion replaces it
            // with the sender's address.
            receiveSaea.RemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
            if (receiveSaea.UserToken == null)
            {
                // Each chain carries its own StateObjectPool, sized MaxTerminalCount × 3 with
                // 2048-byte buffers, which Handler can reach through e.UserToken.
                receiveSaea.UserToken = new StateObjectPool(CoreConfig.Create().MaxTerminalCount*3, 2048);
            }
            StartReceive(receiveSaea);
        }


        //消息开始接收
        private void StartReceive(SocketAsyncEventArgs socketArgs)
        {
            try
            {
                // A synchronous completion raises no event, so it is handled directly here, and
                // the loop posts again without growing the stack.
                while (!_listeningSocket.ReceiveFromAsync(socketArgs))
                {
                    HandleReceived(socketArgs);
                }
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Fail, "UDPAsyncServer.StartReceive(object state)　方法执行失败。错误：" + ex);
            }
        }


        //<summary>
        //消息接收完毕
        //</summary>
        private void IO_ReceiveComleted(object sender, SocketAsyncEventArgs e)
        {
            HandleReceived(e);
            // Re-posted after every completion, even after an error or an exception. The chain
            // stops only when StartReceive itself throws, for example once the socket is disposed.
            StartReceive(e);
        }

        private void HandleReceived(SocketAsyncEventArgs e)
        {
            try
            {
                // Failed or empty receives are dropped without a log entry; only successful
                // datagrams reach Handler.
                if (e.SocketError == SocketError.Success && e.BytesTransferred > 0)
                {
                    ProcessReceive(e);
                }
                
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Fail, "UDPServerHelper.BeginRecive（）　方法执行失败。错误：" + ex);
            }
        }

        private void ProcessReceive(SocketAsyncEventArgs e)
        {
            var receivePoint = e.RemoteEndPoint;
            if (Handler != null)
            {
                // Handler runs synchronously and must be done with e.Buffer before it returns,
                // because the next receive reuses the same buffer.
                Handler(e, receivePoint);
            }
        }

        #region IDispose

        private bool _isDisposed; //是否已经释放标识

        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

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
            // Keeps Dispose and the finalizer from releasing twice.
            if (_isDisposed) return;
            _isDisposed = true;
            // Only an explicit Dispose touches the socket, because a finalizer must not use other
            // managed objects.
            if (disposing && _listeningSocket != null)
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

        #endregion
    }
}
