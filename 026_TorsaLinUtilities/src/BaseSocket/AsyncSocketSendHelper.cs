/*
 * Sends byte arrays over TCP or UDP sockets using SocketAsyncEventArgs objects taken from a shared
 * stack pool, and reports each outcome through an optional callback. A send rents an args object,
 * points its buffer at the caller's array, stores an AsyncSendResult in UserToken and starts the
 * send. Completion goes through IO_SendComleted whether it is signalled by the Completed event or
 * detected synchronously; that handler stamps the result, runs the callback and returns the args
 * to the pool. InitReceiveSocketArgsPool fills the pool, but the pool also grows on demand,
 * because renting from an empty stack creates a new object.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Concurrent;

namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    /// Socket发送异步事件的辅助类
    /// </summary>
    public class AsyncSocketSendHelper
    {
        //一个socket异步事件池，接收外部调用
        private ConcurrentStack<SocketAsyncEventArgs> ReceiveSocketArgsPool = new ConcurrentStack<SocketAsyncEventArgs>();

        /// <summary>
        /// 初始化socket发送异步事件池
        /// </summary>
        protected void InitReceiveSocketArgsPool()
        {
            // Prefills twice the configured terminal count, so MaxTerminalCount 100 gives 200
            // ready args objects; until this runs the stack is empty and every rent allocates.
            for (int i = 0; i < CoreConfig.Create().MaxTerminalCount * 2; i++)
            {
                ReceiveSocketArgsPool.Push(CreateReceiveSocketArgs());
            }
        }

        /// <summary>
        /// 构造一个socket异步事件接口
        /// </summary>
        /// <returns></returns>
        protected virtual SocketAsyncEventArgs CreateReceiveSocketArgs()
        {
            SocketAsyncEventArgs myarg = new SocketAsyncEventArgs();
            // Every args object built here is wired to IO_SendComleted, so pooled and on-demand
            // objects report completion through the same handler.
            myarg.Completed += new EventHandler<SocketAsyncEventArgs>(IO_SendComleted);
            return myarg;
        }

        /// <summary>
        /// 从异步池中租用一个socket异步事件接口
        /// </summary>
        /// <returns></returns>
        protected virtual SocketAsyncEventArgs RentReveiveSocketArgs()
        {
            SocketAsyncEventArgs myarg;
            bool result = ReceiveSocketArgsPool.TryPop(out myarg);
            // An empty stack is not an error: a fresh args object is built instead, and once it is
            // given back it stays in the pool, so the pool can grow past its initial size.
            return result ? myarg : CreateReceiveSocketArgs();
        }

        /// <summary>
        /// 往异步池中归还一个socket异步事件接口
        /// </summary>
        /// <param name="e"></param>
        protected virtual void GivebackReceiveSocketArgs(SocketAsyncEventArgs e)
        {
            if (e != null)
            {
                // Clearing UserToken drops the finished AsyncSendResult and its callback; the old
                // buffer stays attached until the next send calls SetBuffer again.
                e.UserToken = null;
                ReceiveSocketArgsPool.Push(e);
            }
        }

        /// <summary>
        /// 异步发送数据(UDP)
        /// </summary>
        /// <param name="socket">socket（udp）</param>
        /// <param name="buff">数据体</param>
        /// <param name="udpTarget">udp目标ip</param>
        /// <param name="callBack">发送结果回调</param>
        /// <param name="userToken">发送者标记</param>
        public virtual void SendToAsyncByUDP(Socket socket, byte[] buff, EndPoint udpTarget = null, Action<AsyncSendResult> callBack = null,object userToken=null)
        {
            // A null socket, buffer or target throws before any args object is rented, so nothing
            // has to go back to the pool.
            if (socket == null) { throw new NullReferenceException(); };
            if (buff == null) { throw new NullReferenceException(); };
            if (udpTarget == null) { throw new NullReferenceException(); };

            SocketAsyncEventArgs myarg = RentReveiveSocketArgs();
            myarg.RemoteEndPoint = udpTarget;
            // SetBuffer refers to the caller's array rather than copying it, so the caller should
            // leave the array unchanged until the callback reports completion.
            myarg.SetBuffer(buff, 0, buff.Length);

            try
            {
                // Result starts false and ResultTime equals SendTime; IO_SendComleted overwrites
                // both when the send finishes.
                AsyncSendResult asyncSendResult = new AsyncSendResult()
                {
                    Result = false,
                    RemoteEndPoint = udpTarget.ToString(),
                    SendTime = DateTime.Now,
                    SendData = buff,
                    ResultTime = DateTime.Now,
                    CallBakc = callBack,
                    UserToKen = userToken,
                };

                myarg.UserToken = asyncSendResult;
                // If starting the send throws SocketException or ObjectDisposedException, the
                // catch blocks below return the args to the pool and the callback is not invoked.
                if (!socket.SendToAsync(myarg))//同步完成时不会触发Completed事件，需手动调用
                {
                    IO_SendComleted(socket, myarg);
                }
            }
            catch (SocketException) { GivebackReceiveSocketArgs(myarg); }
            catch (ObjectDisposedException) { GivebackReceiveSocketArgs(myarg); }
        }

        /// <summary>
        /// 异步发送数据(TCP)
        /// </summary>
        /// <param name="socket">socket（tcp）</param>
        /// <param name="buff">数据体</param>
        /// <param name="callBack">发送结果回调</param>
        /// <param name="userToken">发送者标记</param>
        public virtual void SendToAsync(Socket socket, byte[] buff, Action<AsyncSendResult> callBack = null,object userToken=null)
        {
            if (socket == null) { throw new NullReferenceException(); }
            if (buff == null) { throw new NullReferenceException(); }

            SocketAsyncEventArgs myarg = RentReveiveSocketArgs();
            myarg.SetBuffer(buff, 0, buff.Length);

            try
            {
                // The endpoint text comes from the connected socket here, whereas the UDP path
                // uses its explicit target.
                AsyncSendResult asyncSendResult = new AsyncSendResult()
                {
                    Result = false,
                    RemoteEndPoint = socket.RemoteEndPoint.ToString(),
                    SendTime = DateTime.Now,
                    SendData = buff,
                    ResultTime = DateTime.Now,
                    CallBakc = callBack,
                    UserToKen = userToken,
                };

                myarg.UserToken = asyncSendResult;
                // This follows the same completion rule as the UDP path: a synchronous finish is
                // handled inline, and socket or disposal exceptions return the args without a
                // callback.
                if (!socket.SendAsync(myarg))//同步完成时不会触发Completed事件，需手动调用
                {
                    IO_SendComleted(socket, myarg);
                }
            }
            catch (SocketException) { GivebackReceiveSocketArgs(myarg); }
            catch (ObjectDisposedException) { GivebackReceiveSocketArgs(myarg); }
        }

        /// <summary>
        /// 异步发送完成触发,更新状态，处理回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void IO_SendComleted(object sender, SocketAsyncEventArgs e)
        {
            try
            {
                if (e.UserToken != null)
                {
                    AsyncSendResult asyncSendResult = e.UserToken as AsyncSendResult;
                    if (asyncSendResult != null)
                    {
                        asyncSendResult.ResultTime = DateTime.Now;

                        // Both branches set Result from SocketError and invoke the same callback,
                        // so the callback sees failures as well as successes and must check
                        // Result.
                        if (e.SocketError == SocketError.Success)
                        {
                            asyncSendResult.Result = true;

                            if (asyncSendResult.CallBakc != null)
                            {
                                // The callback runs on whichever thread completed the send: the
                                // socket's I/O thread, or the caller's own thread when the send
                                // finished synchronously.
                                asyncSendResult.CallBakc.Invoke(asyncSendResult);
                            }
                        }
                        else
                        {
                            asyncSendResult.Result = false;

                            if (asyncSendResult.CallBakc != null)
                            {
                                asyncSendResult.CallBakc.Invoke(asyncSendResult);
                            }
                        }
                    }
                }
            }
            finally
            {
                // The finally returns the args even if the callback throws, so pooled objects are
                // not lost, but the exception still propagates.
                GivebackReceiveSocketArgs(e);
            }
        }
    }

    /// <summary>
    /// 异步发送结果
    /// </summary>
    public class AsyncSendResult
    {
        /// <summary>
        /// 发送是否成功
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// 网络节点ip+端口
        /// </summary>
        public string RemoteEndPoint { get; set; }

        /// <summary>
        /// 发送数据体
        /// </summary>
        public byte[] SendData { get; set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime SendTime { get; set; }

        /// <summary>
        /// 返回时间
        /// </summary>
        public DateTime ResultTime { get; set; }

        /// <summary>
        /// 发送者的标记
        /// </summary>
        public object UserToKen { get; set; }

        /// <summary>
        /// 未跨线程封送的回调
        /// </summary>
        internal Action<AsyncSendResult> CallBakc { get; set; }
    }
}
