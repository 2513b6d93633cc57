/*
 * Receives UDP datagrams one at a time on a single bound socket and hands each one to a callback
 * as a pooled StateObject. Init stores the callback and sets IsRunning, so it must come before
 * Start; otherwise the receive loop exits at once. Start binds the socket and queues a thread-pool
 * loop that posts BeginReceiveFrom and then waits on _waitRecive until CallBack has finished with
 * that datagram. Stop clears IsRunning, shuts the socket down and closes it one second later on
 * another thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using torsaLin.Logs;

namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    ///     UDPsocket处理类
    /// </summary>
    public class UDPServerHelper
    {
        /// <summary>
        /// Reset before each receive and set by CallBack or on an error, which keeps the loop to
        /// one outstanding receive.
        /// </summary>
        private readonly ManualResetEvent _waitRecive = new ManualResetEvent(false);

        /// <summary>
        ///     最大客户端连接数
        /// </summary>
        private readonly int _maxConnections;

        /// <summary>
        ///     数据解析方法
        /// </summary>
        private Action<StateObject> _func;

        /// <summary>
        ///     UDPSOCKET对象
        /// </summary>
        private Socket listenHandler;

        public UDPServerHelper(int maxConnections)
        {
            _maxConnections = maxConnections;
        }

        /// <summary>
        ///     绑定解析
        /// </summary>
        /// <param name="callBack"></param>
        public void Init(Action<StateObject> callBack)
        {
            _func = callBack;
            IsRunning = true;
        }

        public bool IsRunning { get; set; }

        /// <summary>
        ///     启动服务
        /// </summary>
        /// <param name="port"></param>
        public void Start(IPAddress ipAddress, int port)
        {
            var point = new IPEndPoint(ipAddress, port);
            Listen(point);
        }

        /// <summary>
        ///     创建 Socket 监听服务
        /// </summary>
        /// <param name="point"></param>
        private void Listen(IPEndPoint point)
        {
            listenHandler = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            listenHandler.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            const uint IOC_IN = 0x80000000;
            const uint IOC_VENDOR = 0x18000000;
            const int SIO_UDP_CONNRESET = unchecked((int) (IOC_IN | IOC_VENDOR | 12));
            // SIO_UDP_CONNRESET with a false byte stops Windows from reporting an ICMP
            // port-unreachable reply as a connection reset on the next receive. Without it, a send
            // to a vanished peer could make ReceiveFrom fail on this shared socket. Only Windows
            // knows this control code; elsewhere the call throws, so it is made on Windows alone.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                listenHandler.IOControl(SIO_UDP_CONNRESET, new[] {Convert.ToByte(false)}, null);
            listenHandler.Bind(point);
            LogProvider.Create().Write(EventType.Info,
                string.Format("{0},启动[ sock.udp://{1} ]监听.",
                    100, point));
            // Start returns as soon as the socket is bound, and receiving continues on a
            // thread-pool thread.
            ThreadPool.QueueUserWorkItem(BeginRecive, listenHandler);
        }

        /// <summary>
        ///     循环监听客户端连接
        /// </summary>
        /// <param name="obj"></param>
        private void BeginRecive(object obj)
        {
            var socket = obj as Socket;
            if (socket == null)
                return;
            // The pool belongs to this loop alone and holds _maxConnections × 3 objects with
            // 2048-byte buffers; for example, 100 connections give 300 objects.
            var _pool = new StateObjectPool(_maxConnections * 3, 2048);
            while (IsRunning)
            {
                try
                {
                    var so = _pool.Pop();
                    so.Handler = socket;
                    so.Length = 0;
                    _waitRecive.Reset();
                    // so.Point is passed by reference, and EndReceiveFrom in CallBack later fills
                    // it with the sender's endpoint.
                    so.Handler.BeginReceiveFrom(so.ReceiveBuffer.Data, so.ReceiveBuffer.Offset, _pool.ReceiveMaxBuffSize,
                        SocketFlags.None, ref so.Point,
                        CallBack, so);
                    _waitRecive.WaitOne();
                }
                catch (Exception ex)
                {
                    _waitRecive.Set();
                    LogProvider.Create().Write(EventType.Fail, "UDPServerHelper.BeginRecive（）　方法执行失败。错误："+ex);
                }
            }
        }

        private void CallBack(IAsyncResult ar)
        {
            try
            {
                var so = (StateObject) ar.AsyncState;
                var len = so.Handler.EndReceiveFrom(ar, ref so.Point);
                // Only this empty path pushes the object back to its pool here. Once a datagram
                // has been handed to _func, this method does not return the object.
                if (len <= 0)
                {
                    so.Pool.Push(so);
                    _waitRecive.Set();
                    return;
                }
                so.Length = len;
                _func(so);
                // Set only after _func returns, so the loop posts no new receive while the
                // datagram is still being handled.
                _waitRecive.Set();
            }
            catch (Exception ex)
            {
                _waitRecive.Set();
                // After Stop, closing the socket makes the pending EndReceiveFrom throw. The
                // message separates that case from a failure while running.
                if (IsRunning)
                    LogProvider.Create().Write(EventType.Fail,
                        "UDPServerHelper.CallBack（）　方法执行失败.错误:" + ex.Message + ",错误所在行：" + ex.StackTrace);
                else
                    LogProvider.Create().Write(EventType.Fail,
                        "UDPServerHelper.CallBack（）　方法执行失败.  " + "原因为当前UDP服务已经接收到停止工作指令.不再接收新的UDP终端数据");
            }
        }

        /// <summary>
        ///     停止 udp服务 释放 Socket 资源
        /// </summary>
        public void Stop()
        {
            lock (this)
            {
                // Clearing the flag ends the loop after its current wait.
                IsRunning = false;
            }
            try
            {
                try
                {
                    listenHandler.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException)
                {
                    // A datagram socket with no connected peer may reject Shutdown; the close below still runs.
                }
                // The close runs one second later on a separate thread, so Stop itself returns
                // without waiting. Closing the socket ends any pending receive.
                ThreadStart start = () =>
                {
                    Thread.Sleep(1000);
                    try
                    {
                        listenHandler.Close();
                    }
                    catch (Exception ex)
                    {
                        LogProvider.Create().Write(EventType.Fail,"UDPServerHelper.Stop方法执行失败.错误:"+ex);
                    }
                };
                var th = new Thread(start);
                th.Start();
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Fail,"UDPServerHelper.Stop方法执行失败.错误:"+ex);
            }
        }
    }
}
