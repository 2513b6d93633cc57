/*
 * Holds the per-connection state for a socket client: its socket, receive args, serial, last
 * receive time and a byte list for received data. It also sends data over that socket
 * synchronously. Both Send overloads lock on the socket object so that concurrent callers write
 * whole messages one at a time. They log the bytes in hex when debug is on, and turn any exception
 * into a logged failure and a false return.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using System.Net.Sockets;
using torsaLin.Logs;
using TorsaLin.Utilities.Extension;
using System.Threading;

namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    /// 异步用户Token
    /// </summary>
    public class AsyncUserToken
    {
        /// <summary>
        /// The default capacity reserves 10 × 1024 × 1024 = 10,485,760 bytes up front; DataQueue is
        /// always null at this point, so the list is always created.
        /// </summary>
        public AsyncUserToken(int capacity = 1024 * 1024 * 10)
        {
            if (DataQueue == null)
                DataQueue = new List<byte>(capacity);
        }

        /// <summary>
        /// 序列号
        /// </summary>
        public int Serial { get;set; }

        /// <summary>
        /// 连接的异步事件参数
        /// </summary>
        public SocketAsyncEventArgs ReciveEventArgs { get; set; }

        /// <summary>
        /// 最后心跳时间
        /// </summary>
        public DateTime LastReceiveTime { get; set; }

        /// <summary>
        /// 连接的Socket
        /// </summary>
        public Socket Handler { get; set; }

        /// <summary>
        /// 接收数据的缓冲区
        /// </summary>
        public List<byte> DataQueue { get; set; }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="message">数据(byte[])</param>
        /// <returns></returns>
        public bool Send(byte[] message)
        {
            // A null or empty message returns false without touching the socket.
            if (message == null)    return false;
            if (message.Length == 0)  return false;
            try
            {
                //------Monitor Enter&Exit is instead of C# lock --------------------------------------------------
                bool lockTaken = default(bool);
                Socket locker_sk=null;
                try
                {
                    // The socket captured in locker_sk is the one released in finally, even if
                    // Handler is reassigned meanwhile. A null Handler makes Monitor.Enter throw
                    // before the lock is taken, and the general catch turns that into false.
                    Monitor.Enter(locker_sk = Handler, ref lockTaken);
                    // Socket.Send blocks until the data is handed to the system, so the lock is
                    // held for the whole write.
                    Handler.Send(message);
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(locker_sk);
                }
                //------Monitor Enter&Exit is instead of C# lock --------------------------------------------------

                if (CoreConfig.Create().IsDebug)
                    LogProvider.Create().Write(EventType.Information, string.Format("发送数据,{0}", message.ToHex()));
            }
            catch (SocketException ex)
            {
                LogProvider.Create().Write(EventType.Exception, string.Format("{0},与服务器 {1} 发送数据异常 {2} .", 1001, Handler.RemoteEndPoint, ex.Message));
                return false;
            }
            catch (Exception ex)
            {
                // RemoteEndPointText is used here because the socket may be null or disposed; it
                // yields null rather than throwing inside the handler.
                LogProvider.Create().Write(EventType.Exception, string.Format("{0},与服务器 {1} 发送数据异常 {2} .", 1001, RemoteEndPointText(), ex.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="message">数据(IList<byte>)</param>
        /// <returns></returns>
        public bool Send(IList<byte> message)
        {
            if (message == null)
                return false;
            if (message.Count == 0)
                return false;
            try
            {
                //------Monitor Enter&Exit is instead of C# lock --------------------------------------------------
                bool lockTaken = default(bool);
                Socket locker_sk=null;
                try
                {
                    Monitor.Enter(locker_sk = Handler, ref lockTaken);
                    // ToArray copies the list so that Socket.Send gets a contiguous array;
                    // otherwise this overload behaves like the byte[] one.
                    Handler.Send(message.ToArray());
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(locker_sk);
                }
                //------Monitor Enter&Exit is instead of C# lock --------------------------------------------------
                if (CoreConfig.Create().IsDebug)
                    LogProvider.Create().Write(EventType.Information, string.Format("发送数据,{0}", message.ToHex()));
            }
            catch (SocketException ex)
            {
                LogProvider.Create().Write(EventType.Exception, string.Format("{0},与服务器 {1} 发送数据异常 {2} .", 1001, Handler.RemoteEndPoint, ex.Message));
                return false;
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Exception, string.Format("{0},与服务器 {1} 发送数据异常 {2} .", 1001, RemoteEndPointText(), ex.Message));
                return false;
            }
            return true;
        }

        private string RemoteEndPointText()
        {
            try
            {
                // Convert.ToString turns a null endpoint into an empty string, while a null socket
                // or a throwing RemoteEndPoint gives null.
                return Handler == null ? null : Convert.ToString(Handler.RemoteEndPoint);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
