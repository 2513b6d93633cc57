/*
 * Keeps one outgoing TCP connection to a fixed server alive: Init stores the endpoint, callback
 * and receive buffer size, and Start sets the working flag and connects. Every connect failure,
 * receive error or server-side close leads back to Connect, which disposes the old socket and
 * argument objects and tries again. Once connected, a chain of receives copies each chunk of bytes
 * into a new array and passes it to the callback as a ReadEvent. Send blocks the caller until its
 * send finishes. Stop clears the working flag, which ends the receive chain and further
 * reconnects, then shuts the socket down.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using torsaLin.Logs;

namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    /// 客户端管理 负责接收数据和维持链接状态时用到心跳
    /// <para>
    /// 关键操作都是异步的 
    /// 连接 连接 收到数据 发生异常 都会回调  回调方法就是注册方传进来的
    /// </para> 
    /// </summary>
    public class TCPClientHelper
    {
        /// <summary> 回调方法（发生事件时通知外面） </summary>
        private Action<SocketClientEventArgs> _SocketClientEventArgs;

        /// <summary> 默认接收数据缓冲区大小（不够时自己会额外处理，不影响） </summary>
        private int _BufferSize = 20 * 1024;

        /// <summary> 目标服务器ip和端口 </summary>
        private IPEndPoint _Point;

        /// <summary>
        /// 获取发送数据的同步对象
        /// </summary>
        private readonly ManualResetEvent SendWaitHander = new ManualResetEvent(false);

        /// <summary> 当前 Socket 连接 </summary>
        private Socket CurrentHandler;

        /// <summary> 是否正在工作 </summary>
        private bool IsWorking;

        /// <summary> 连接目标服务器的 socket </summary>
        private SocketAsyncEventArgs Connect_Arg;

        /// <summary> 发送消息的 socket </summary>
        private SocketAsyncEventArgs Send_Arg;

        /// <summary> 接收消息的 socket </summary>
        private SocketAsyncEventArgs Recive_Arg;

        /// <summary>
        /// Init must be called before Start; a null callback or endpoint throws
        /// NullReferenceException, and BufferSize takes effect when Recive next creates its
        /// argument object, which happens after each reconnect.
        /// </summary>
        public void Init(IPEndPoint Point, Action<SocketClientEventArgs> ICallBack, int BufferSize)
        {
            if (ICallBack == null) throw new NullReferenceException("ICallBack");
            _SocketClientEventArgs = ICallBack;

            if (Point == null) throw new NullReferenceException("Point");
            _Point = Point;

            _BufferSize = BufferSize;
        }

        private bool _IsConnected;

        public bool IsConnected
        {
            get { return _IsConnected; }
            set { _IsConnected = value; }
        }

        /// <summary>
        /// 启动通讯进程
        /// </summary>
        public void Start()
        {
            lock (this)
            {
                IsWorking = true;
            }

            //开始连接
            Connect();
        }

        /// <summary>
        /// 停止通讯进程
        /// </summary>
        public void Stop()
        {
            lock (this)
            {
                IsWorking = false;
            }
            // Stop waits one second, then Close(0) shuts the socket down and waits another second,
            // so the call blocks about two seconds while connected.
            Thread.Sleep(1000);
            Close(0);
        }

        /// <summary>
        /// 建立连接
        /// 连接结束后通过回调通知
        /// </summary>
        private void Connect()
        {
            // Once Stop has cleared IsWorking, this return ends every retry path that leads back
            // here.
            if (!IsWorking) return;

            IsConnected = false;
            // The old socket and all three argument objects are disposed and nulled so Recive and
            // Send build new ones for the new socket; Send_Arg holds the socket it was created for
            // in UserToken.
            if (CurrentHandler != null)
            {
                CurrentHandler.Dispose();
                CurrentHandler = null;
            }

            if (Connect_Arg != null)
            {
                Connect_Arg.Dispose();
                Connect_Arg = null;
            }

            if (Send_Arg != null)
            {
                Send_Arg.Dispose();
                Send_Arg = null;
            }

            if (Recive_Arg != null)
            {
                Recive_Arg.Dispose();
                Recive_Arg = null;
            }

            try
            {
                CurrentHandler = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                Connect_Arg = new SocketAsyncEventArgs() { RemoteEndPoint = _Point };
                Connect_Arg.Completed += Connect_Arg_Completed;

                // A false return means the connect finished synchronously without raising
                // Completed, so the handler is called directly.
                if (!CurrentHandler.ConnectAsync(Connect_Arg))
                {
                    Connect_Arg_Completed(CurrentHandler, Connect_Arg);
                }
            }
            catch (Exception ex)
            {
                // After an exception the socket is closed, the error logged, and Connect calls
                // itself after three seconds, so each failed attempt runs on the same thread.
                Close(1);
                LogProvider.Create().Write(EventType.Error, $"{1001}，连接服务 {_Point} 异常,{ex.Message}");
                //1。当端口错误的时候会更新；
                Thread.Sleep(3000);
                Connect();
            }
        }

        /// <summary>
        /// 连接回调
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void Connect_Arg_Completed(object obj, SocketAsyncEventArgs e)
        {
            // On success the callback gets a ConnectEvent with the server endpoint before the
            // first receive is posted.
            if (e.SocketError == SocketError.Success)
            {
                lock (this)
                {
                    IsConnected = true;
                }

                var _SocketClientEventArgsTRUE = new SocketClientEventArgs
                {
                    EventMode = EventMode.ConnectEvent,
                    EventError = EventError.Success,
                    EndPoint = e.RemoteEndPoint
                };
                _SocketClientEventArgs(_SocketClientEventArgsTRUE);

                // 开始接收数据
                Recive();
            }
            else
            {
                LogProvider.Create().Write(EventType.Error, $"{1001},连接 [{e.RemoteEndPoint}] 服务异常 {e.SocketError}.");
                //1。当端口错误的时候会更新；
                Thread.Sleep(5000);
                // A failed connect waits five seconds on the completion thread and then starts a
                // fresh attempt.
                Connect();
            }
        }

        /// <summary>
        /// 定长接收
        /// </summary>
        private void Recive()
        {
            // The receive argument object and its buffer are created once per connection, because
            // Connect disposes and nulls them on every reconnect.
            if (Recive_Arg == null)
            {
                Recive_Arg = new SocketAsyncEventArgs { RemoteEndPoint = _Point };
                Recive_Arg.Completed += Recive_Arg_Completed;
                Recive_Arg.SetBuffer(new byte[_BufferSize], 0, _BufferSize);
            }

            if (CurrentHandler == null || !CurrentHandler.Connected) return;
            if (Recive_Arg == null)
                return;
            try
            {
                // A synchronous receive completion does not raise Completed, so it is handled
                // inline; that handler calls Recive again, continuing the chain.
                if (!CurrentHandler.ReceiveAsync(Recive_Arg))
                {
                    Recive_Arg_Completed(CurrentHandler, Recive_Arg);
                }
            }
            catch (SocketException ex)
            {
                // A socket error drops the connection and reconnects; other exceptions are only
                // logged.
                Close(1);
                Connect();
                LogProvider.Create().Write(EventType.Error, $"{1001},与服务器 {_Point} 连接断开 {ex.Message} .");
            }
            catch (Exception ex)
            {
                //当在接收数据的时候其他操作关掉连接会出现异常
                LogProvider.Create().Write(EventType.Error, $"{1001},与服务器 {_Point} 接收数据异常 {ex.Message} .");
            }
        }

        /// <summary>
        /// 接收 await 回调
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void Recive_Arg_Completed(object obj, SocketAsyncEventArgs e)
        {
            if (e.SocketError == SocketError.Success)
            {
                //数据长度为0 结束接受
                int length = e.BytesTransferred;
                // Zero bytes with Success means the server closed the connection; the socket is
                // closed without Shutdown and a new connection is started.
                if (length == 0)
                {
                    IsConnected = false;
                    Close(1);
                    LogProvider.Create().Write(EventType.Error, $"{1001},服务器 {e.RemoteEndPoint} 主动断开客户端连接.");

                    Connect();
                }
                else
                {
                    // The bytes are copied because the receive buffer is reused by the next
                    // receive; a 300-byte read into a 20480-byte buffer yields a 300-byte array.
                    byte[] buffer = new byte[length];
                    Array.Copy(e.Buffer, e.Offset, buffer, 0, length);

                    //通知一次回调
                    SocketClientEventArgs SocketClientEventArgs = new SocketClientEventArgs
                    {
                        EventMode = EventMode.ReadEvent,
                        Message = buffer,
                        EventError = EventError.Success
                    };
                    _SocketClientEventArgs(SocketClientEventArgs);

                    // 继续接收数据
                    if (IsWorking)
                    {
                        Recive();
                    }
                }
            }
            else
            {
                LogProvider.Create().Write(EventType.Error, $"{1001},接收 {e.RemoteEndPoint} 服务器地数据异常 {e.SocketError}.");
                // Any receive error goes through Connect, which disposes the socket and builds a
                // new one.
                Connect();
            }
        }

        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="Message"></param>
        public bool Send(byte[] Message)
        {
            //1.无发送数据返回
            if (Message == null) return false;
            else if (Message.Length == 0) return false;

            //2.非工作时返回
            else if (!IsWorking) return false;

            //3.连接状态返回
            else if (!IsConnected) return false;

            //4.远程终端没有连接返回
            else if (CurrentHandler == null || !CurrentHandler.Connected) return false;

            // Send_Arg is created once per connection and keeps that connection's socket in
            // UserToken.
            if (Send_Arg == null)
            {
                Send_Arg = new SocketAsyncEventArgs {RemoteEndPoint = _Point, UserToken = CurrentHandler};
                Send_Arg.Completed += Send_Arg_Completed;
            }

            try
            {
                // The message is wrapped in a single segment rather than copied, so the caller's
                // array is what gets sent and what a failure report hands back.
                Send_Arg.BufferList = new[]{new ArraySegment<byte>(Message)};
                // The event is reset before each send so WaitOne waits only for this send's
                // completion.
                SendWaitHander.Reset();
                // A synchronous completion returns the real socket result; on the asynchronous
                // path WaitOne blocks until Send_Arg_Completed signals, and the method then
                // returns true, with any failure reported through the callback instead.
                if (!CurrentHandler.SendAsync(Send_Arg))
                {
                    SendWaitHander.Set();
                    return Send_Arg.SocketError == SocketError.Success;
                }
                else SendWaitHander.WaitOne();
            }
            catch (SocketException ex)
            {
                LogProvider.Create().Write(EventType.Error, $"{1001},与服务器 {_Point} 连接断开 {ex.Message} .");
                return false;
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Error, $"{1001},与服务器 {_Point} 连接断开 {ex.Message} .");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 发送回调
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void Send_Arg_Completed(object obj, SocketAsyncEventArgs e)
        {
            // The waiting Send is released first, before any logging or callback; successful sends
            // produce no notification.
            SendWaitHander.Set();
            //发送成功不通知
            if (e.SocketError == SocketError.Success)
                return;

            LogProvider.Create().Write(EventType.Error, $"发送服务器 {e.RemoteEndPoint} 的数据失败.{e.SocketError}");

            // A failed send is reported as a WriteEvent carrying the original message array, taken
            // from the single segment Send placed in BufferList.
            var __SocketClientEventArgs = new SocketClientEventArgs()
            {
                EventMode = EventMode.WriteEvent,
                Message = e.BufferList[0].Array,
                EventError = EventError.Failed
            };
            _SocketClientEventArgs(__SocketClientEventArgs);
        }

        /// <summary>
        /// Status 0 shuts the connection down in both directions and waits one second before
        /// closing; any other value closes at once. CurrentHandler is left set and is disposed by
        /// the next Connect.
        /// </summary>
        private void Close(int status)
        {
            if (CurrentHandler == null)
                return;
            try
            {
                if (status == 0 && CurrentHandler.Connected)
                {
                    CurrentHandler.Shutdown(SocketShutdown.Both);
                    Thread.Sleep(1000);
                }
                CurrentHandler.Close();
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Error, $"{1001},关闭计算服务连接失败,{ex.Message}");
            }
        }
    }
}
