/*
 * Runs an HttpListener on a thread-pool thread and hands each incoming request context to the
 * action set by Init. Start queues Listen, which creates and starts the listener under a lock and
 * then loops, issuing BeginGetContext calls throttled by a semaphore. Each CallBack releases one
 * slot, ends the request and invokes the action. Stop clears the running flag under the same lock
 * and stops the listener. Init must run before requests arrive; otherwise CallBack throws on the
 * null action and only logs it.
 */
using System;
using System.Threading;
using System.Net;
using torsaLin.Logs;

namespace TorsaLin.Utilities.BaseSocket
{
    public class HttpServerHelper
        {
            private HttpListener listener = null;

            /// <summary>
            /// Starting at 20, the count lets 20 passes of the loop go unblocked; the 21st pass
            /// blocks in WaitOne after issuing its own BeginGetContext, until a callback releases a
            /// slot.
            /// </summary>
            private readonly Semaphore Wait_Handler = new Semaphore(20, 20);
            private Action<HttpListenerContext> _Action = null;
            private string _prefixes;
            private bool IsRuning ;

            /// <summary>
            /// 初始化
            /// </summary>
            /// <param name="Context"></param>
            public void Init(Action<HttpListenerContext> Context)
            {
                _Action = Context;
            }

            /// <summary>
            /// 监听
            /// </summary>
            /// <param name="prefixes"></param>
            public void Start(string prefixes)
            {
                IsRuning = true;
                _prefixes = prefixes;
                ThreadPool.QueueUserWorkItem(Listen);
            }

            /// <summary>
            /// 循环接收请求
            /// </summary>
            private void Listen(object obj)
            {
                // IsRuning is checked under the same lock that Stop takes, so a Stop issued before
                // this point means no listener is ever created.
                lock (this)
                {
                    if (!IsRuning) return;
                    listener = new HttpListener();
                    listener.Prefixes.Add(_prefixes);
                    listener.Start();
                }
                LogProvider.Create().Write(EventType.Information, string.Format("{0},启动 {1} 监听.",100,_prefixes));

                while (IsRuning)
                {
                    try
                    {
                        listener.BeginGetContext(CallBack, listener);
                        Wait_Handler.WaitOne();
                     }
                    catch (Exception ex)
                    {
                        LogProvider.Create().Write(EventType.Exception, "监听 [" + _prefixes + "] 服务异常," + ex.Message + ".");
                        //不进行break的原因是上面报错，但是真正的服务还在继续继续来请求，所以要一直监听
                    }
                }
            }

            /// <summary>
            /// 回调
            /// </summary>
            /// <param name="ar"></param>
            private void CallBack(IAsyncResult ar)
            {
                // The slot is released before the request is handled, so the listen loop can post
                // the next BeginGetContext while this action runs.
                Wait_Handler.Release();
                try
                {
                    HttpListener listener2 = ar.AsyncState as HttpListener;
                    if (listener2 == null)
                        return;

                    HttpListenerContext context = listener2.EndGetContext(ar);
                    _Action.Invoke(context);
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Exception, "监听 [" + _prefixes + "] 接收请求回调异常," + ex.Message + ".");
                }
            }

        /// <summary>
        /// 停止监听
        /// </summary>
        public void Stop()
        {
            bool lockTaken = default(bool);
            HttpServerHelper locker_sk = null;
            try
            {
                //Monitor.Enter 和 C#的lock(){}功能相似
                System.Threading.Monitor.Enter(locker_sk = this, ref lockTaken);
                IsRuning = false;
            }
            finally
            {
                if (lockTaken) System.Threading.Monitor.Exit(locker_sk);
            }
            if (listener != null) listener.Stop();
        }
    }
}
