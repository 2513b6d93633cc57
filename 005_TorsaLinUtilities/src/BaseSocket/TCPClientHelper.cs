/*
 * Keeps one TCP connection to a fixed server endpoint alive and reports its activity to a single
 * callback. Init stores the endpoint, callback and buffer size. Start sets IsWorking and calls
 * Connect, which discards any previous socket and event args and begins an asynchronous connect. A
 * successful connect raises a connect event and starts a receive chain: each completed read is
 * copied, passed to the callback and followed by the next read. Any failure or a zero-byte read
 * closes the socket and loops back to Connect after a pause, until Stop clears IsWorking; Send
 * blocks its caller until the asynchronous write completes.
 */
namespace TorsaLin.Utilities.BaseSocket
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>
    /// TCP 客户端协助 器。
    /// TCP CLIENT SOCKET HANDLER
    /// </summary>
    public class TCPClientHelper
    {
        #region Private field

        /// <summary>
        /// 客户端交互套接字异步I/O对象。
        /// INARG.DATA.S.
        /// </summary>
        private SocketAsyncEventArgs Connect_Arg;

        /// <summary>
        /// 客户端数据读取交互套接字异步I/O对象。
        /// RECIVE.DATA.S.
        /// </summary>
        private SocketAsyncEventArgs Recive_Arg;

        /// <summary>
        /// 客户端数据发送交互套接字异步I/O对象。
        /// SEND.DATA.S.
        /// </summary>
        private SocketAsyncEventArgs Send_Arg;

        /// <summary>
        /// 指定发送数据的信号
        /// </summary>
        private readonly ManualResetEvent SendWaitHander = new ManualResetEvent(false);

        /// <summary>
        /// 发送同步对象。
        /// </summary>
        private readonly object SendLock = new object();

        /// <summary>
        /// 客户端缓冲大小。
        /// SET BUFFER SIZE.
        /// </summary>
        private int _BufferSize = 20480;

        #endregion Private field

        #region Property

        /// <summary>
        /// 获取或设置是否已连接到指定服务器。
        /// get/set is connected or not.
        /// </summary>
        public bool IsConnected { get; set; }

        #endregion Property

        #region Public Method

        /// <summary>
        /// 初始化客户端。
        /// init mothed.
        /// </summary>
        /// <param name="Point">服务器端点.server address and port.</param>
        /// <param name="ICallBack">服务器地返回数据处理.read data call back MOTHED.</param>
        /// <param name="BufferSize">数据读取缓冲区大小。buffer size.</param>
        public void Init(IPEndPoint Point, Action<SocketClientEventArgs> ICallBack, int BufferSize)
        {
            // Both arguments must be non-null; the callback is stored before the endpoint is
            // checked, so a null Point throws after _SocketClientEventArgs has already been
            // replaced.
            if (ICallBack == null)
            {
                throw new NullReferenceException("ICallBack");
            }

            _SocketClientEventArgs = ICallBack;
            if (Point == null)
            {
                throw new NullReferenceException("Point");
            }

            _Point = Point;
            // The size is read only when Recive creates Recive_Arg, so a new value takes effect
            // for args built after the next Connect.
            _BufferSize = BufferSize;
        }

        /// <summary>
        /// 启动读取客户端。
        /// start client.
        /// </summary>
        public void Start()
        {
            // IsWorking must be true before Connect runs, because Connect returns at once when it
            // is false and every reconnect path re-enters Connect.
            lock (this)
            {
                IsWorking = true;
            }

            Connect();
        }

        /// <summary>
        /// 停止客户端地读取。
        /// stop client.
        /// </summary>
        public void Stop()
        {
            // Clearing IsWorking stops the reconnect loop: later calls to Connect return
            // immediately and Recive_Arg_Completed no longer posts another read.
            lock (this)
            {
                IsWorking = false;
            }

            Thread.Sleep(1000);

            // Close(0) shuts down both directions and closes the current socket; CurrentHandler
            // itself stays assigned.
            Close(0);
        }

        /// <summary>
        /// 发送数据到服务器。
        /// send data to server.
        /// </summary>
        /// <param name="Message">数据.byte array</param>
        /// <returns>是否发送小。send data or not.</returns>
        public bool Send(byte[] Message)
        {
            // Returns false without sending for a null or empty message, when the client is
            // stopped, or when no connected socket exists; none of these cases is logged or
            // reported to the callback.
            if (Message == null)
            {
                return false;
            }

            if (Message.Length == 0)
            {
                return false;
            }

            if (!IsWorking)
            {
                return false;
            }

            if (!IsConnected)
            {
                return false;
            }

            if (CurrentHandler == null || (CurrentHandler.Connected == false))
            {
                return false;
            }
            lock (SendLock)
            {
                // Send_Arg is created lazily per connection: Connect disposes and nulls it, so the
                // first Send after each reconnect builds a new args object tied to the current socket.
                if (Send_Arg == null)
                {
                    Send_Arg = new SocketAsyncEventArgs
                                   {
                                        RemoteEndPoint = _Point,
                                        UserToken = CurrentHandler
                                   };

                    Send_Arg.Completed += Send_Arg_Completed;
                }

                try
                {
                    // The whole array is wrapped as a single segment, so a 10-byte message is handed
                    // to the socket as one 10-byte write.
                    Send_Arg.BufferList = new ArraySegment<byte>[] { new ArraySegment<byte>(Message) };
                    SendWaitHander.Reset();

                    // A true return means the write is pending; the calling thread then blocks until
                    // Send_Arg_Completed sets SendWaitHander, so Send returns only after the write has
                    // finished.
                    if (CurrentHandler.SendAsync(Send_Arg))
                    {
                        SendWaitHander.WaitOne();
                    }
                    else
                    {
                        SendWaitHander.Set();
                        return Send_Arg.SocketError == SocketError.Success;
                    }
                }
                catch (SocketException e)
                {
                    // Send exceptions are only logged and turned into a false result; they do not
                    // start a reconnect.
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format("{0},与服务器 {1} 连接断开 {2} .", 1001, _Point, e.Message));
                    return false;
                }
                catch (Exception e)
                {
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format("{0},与服务器 {1} 连接断开 {2} .", 1001, _Point, e.Message));
                    return false;
                }

                return true;
            }
        }

        #endregion Public Method

        #region Private Method

        /// <summary>
        /// 连接服务器。
        /// connect to server.
        /// </summary>
        private void Connect()
        {
            // Every reconnect path funnels through here, so this check is what ends the retry loop
            // once Stop has run.
            if (IsWorking == false)
            {
                return;
            }

            // The old socket and all three args objects are disposed and nulled, so the next Send
            // and Recive build fresh args bound to the new socket.
            IsConnected = false;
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

            lock (SendLock)
            {
                if (Send_Arg != null)
                {
                    Send_Arg.Dispose();
                    Send_Arg = null;
                }
            }

            if (Recive_Arg != null)
            {
                Recive_Arg.Dispose();
                Recive_Arg = null;
            }

            try
            {
                CurrentHandler = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                Connect_Arg = new SocketAsyncEventArgs
                {
                    RemoteEndPoint = _Point,
                };

                Connect_Arg.Completed += Connect_Arg_Completed;
                // A false return means the connect finished synchronously and
                // Connect_Arg_Completed will not be raised; this branch hands the result to
                // Connect_Arg_Completed on a pool thread.
                if (CurrentHandler.ConnectAsync(Connect_Arg) == false)
                {
                    SocketAsyncEventArgs args = Connect_Arg;
                    ThreadPool.QueueUserWorkItem(state => Connect_Arg_Completed(null, args));
                }
            }
            catch (Exception ex)
            {
                // If socket creation or ConnectAsync throws, the socket is closed, the error
                // logged, and after three seconds Connect is called again as a nested call on the
                // same thread.
                Close(1);
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format("{0}，连接服务 {1} 异常,{2}", 1001, _Point, ex.Message));
                Thread.Sleep(3000);
                Connect();
            }
        }

        /// <summary>
        /// 连接服务器地事件。
        /// connet completed handle.
        /// </summary>
        /// <param name="obj">对像。obj.</param>
        /// <param name="e">读取事件。Recive Event Args.</param>
        private void Connect_Arg_Completed(object obj, SocketAsyncEventArgs e)
        {
            // On success the callback gets a ConnectEvent with the server endpoint before the
            // first read is posted; on failure the handler waits five seconds and calls Connect,
            // which does nothing once IsWorking is false.
            if (e.SocketError == SocketError.Success)
            {
                lock (this)
                {
                    IsConnected = true;
                }

                SocketClientEventArgs arg = new SocketClientEventArgs
                {
                    EventMode = EventMode.ConnectEvent,
                    EventError = EventError.Success,
                    EndPoint = e.RemoteEndPoint,
                };

                _SocketClientEventArgs(arg);
                Recive();
            }
            else
            {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format("{0},连接 [{1}] 服务异常 {2}.", 1001, e.RemoteEndPoint, e.SocketError));
                Thread.Sleep(5000);
                Connect();
            }
        }

        /// <summary>
        /// 初始化客户端读取交互套接字异步I/O对象。
        /// RECIVE SOCKECT.
        /// </summary>
        private void Recive()
        {
            // Recive_Arg is rebuilt after each Connect, with a buffer of _BufferSize bytes that
            // every read on this connection reuses.
            if (Recive_Arg == null)
            {
                Recive_Arg = new SocketAsyncEventArgs
                {
                    RemoteEndPoint = _Point,
                };
                Recive_Arg.Completed += Recive_Arg_Completed;
                Recive_Arg.SetBuffer(new byte[_BufferSize], 0, _BufferSize);
            }

            // No read is posted if the socket is gone or disconnected; the chain then stays idle
            // until the next successful connect.
            if (CurrentHandler == null || !CurrentHandler.Connected)
            {
                return;
            }

            if (Recive_Arg == null)
            {
                return;
            }

            try
            {
                if (CurrentHandler.ReceiveAsync(Recive_Arg) == false)
                {
                    SocketAsyncEventArgs args = Recive_Arg;
                    ThreadPool.QueueUserWorkItem(state => Recive_Arg_Completed(null, args));
                }
            }
            catch (SocketException Eex)
            {
                // A SocketException from ReceiveAsync is treated as a lost link: the socket is
                // closed without shutdown and a reconnect starts before the error is logged.
                Close(1);
                Connect();
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format("{0},与服务器 {1} 连接断开 {2} .", 1001, _Point, Eex.Message));
            }
            catch (Exception ex)
            {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format("{0},与服务器 {1} 接收数据异常 {2} .", 1001, _Point, ex.Message));
            }
        }

        /// <summary>
        /// 客户端读取服务器数据。
        /// recive completed handle.
        /// </summary>
        /// <param name="obj">对像。obj.</param>
        /// <param name="e">读取事件。Recive Event Args.</param>
        private void Recive_Arg_Completed(object obj, SocketAsyncEventArgs e)
        {
            if (e.SocketError == SocketError.Success)
            {
                int Length = e.BytesTransferred;
                // A successful read of zero bytes means the server closed its side of the
                // connection, so the client closes and reconnects instead of reading again.
                if (Length == 0)
                {
                    IsConnected = false;
                    Close(1);
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format("{0},服务器 {1} 主动断开客户端连接.", 1001, e.RemoteEndPoint));
                    Connect();
                    return;
                }

                // Only the bytes just received are copied out, because the shared buffer is
                // overwritten by the next read; with a 20480-byte buffer and a 300-byte read, the
                // callback gets a 300-byte array.
                byte[] Message = new byte[Length];
                Array.Copy(e.Buffer, e.Offset, Message, 0, Length);

                SocketClientEventArgs arg = new SocketClientEventArgs
                                            {
                                                EventMode = EventMode.ReadEvent,
                                                Message = Message,
                                                EventError = EventError.Success
                                            };

                // The callback runs on the completion thread before the next read is posted, so a
                // slow callback delays further reads on this connection.
                _SocketClientEventArgs(arg);

                if (IsWorking)
                {
                    Recive();
                }
            }
            else
            {
                // Any socket error on a read goes straight to Connect, which disposes the current
                // socket without calling Close.
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format("{0},接收 {1} 服务器地数据异常 {2}.", 1001, e.RemoteEndPoint, e.SocketError));
                Connect();
            }
        }

        /// <summary>
        /// 客户端发送数据到服务器。
        /// send completed handle.
        /// </summary>
        /// <param name="obj">对像。obj.</param>
        /// <param name="e">读取事件。Recive Event Args.</param>
        private void Send_Arg_Completed(object obj, SocketAsyncEventArgs e)
        {
            // The event is set first so a blocked Send is released whether the write succeeded or
            // failed.
            SendWaitHander.Set();
            if (e.SocketError == SocketError.Success)
            {
                return;
            }
            // Failures are logged and also reported to the callback as a WriteEvent with
            // EventError.Failed; successful writes produce no callback.
            torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format("发送服务器 {0} 的数据失败.{1}", e.RemoteEndPoint, e.SocketError));
            SocketClientEventArgs arg = new SocketClientEventArgs
            {
                EventMode = EventMode.WriteEvent,
                Message = e.BufferList[0].Array,
                EventError = EventError.Failed
            };

            _SocketClientEventArgs(arg);
        }

        /// <summary>
        /// 关闭套接字连接。
        /// close connect.
        /// </summary>
        /// <param name="status">状态。Connect Status.【0：正常断开。1：异常断开。】</param>
        private void Close(int status)
        {
            if (CurrentHandler == null)
            {
                return;
            }
            try
            {
                // Status 0 is the orderly path used by Stop: both directions of a connected socket
                // are shut down and the client waits one second before closing, while status 1
                // closes at once. Connect later disposes and replaces CurrentHandler.
                if (status == 0 && CurrentHandler.Connected)
                {
                    CurrentHandler.Shutdown(SocketShutdown.Both);
                    Thread.Sleep(1000);
                }

                CurrentHandler.Close();
            }
            catch (Exception ex)
            {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format("{0},关闭计算服务连接失败,{1}", 1001, ex.Message));
            }
        }
        #endregion Private Method
        /// <summary>
        /// Single callback set by Init and invoked from socket completion threads for connect, read
        /// and failed-write events.
        /// </summary>
        private Action<SocketClientEventArgs> _SocketClientEventArgs;

        /// <summary>
        /// 设置或获取终端地址。
        /// set or get Ip Point.
        /// </summary>
        private IPEndPoint _Point;
        /// <summary>
        /// 当前套接字。
        /// current Socket.
        /// </summary>
        private Socket CurrentHandler;
         /// <summary>
        /// 是否正常工作。
        /// working or not.
        /// </summary>
        private bool IsWorking;
    }
}
