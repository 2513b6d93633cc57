/*
 * Closes sockets in three delayed stages so that a caller can hand off a socket and move on. Push
 * wraps the socket in a pooled SocketcloseInfo and queues it. One background loop shuts the socket
 * down and stamps ShutdownTime. A second loop closes it once more than 1.01 seconds have passed
 * since then and stamps CloseTime. A third loop disposes it after another 1.01 seconds and returns
 * the wrapper to the pool. Each stage owns one ConcurrentQueue and passes the wrapper on in a
 * finally block, so a socket that throws in one stage still moves to the next, and errors are only
 * logged.
 */
using torsaLin.Logs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TorsaLin.Utilities.Pool;

namespace TorsaLin.Forward.Connection
{
    /// <summary>
    /// CloseSoketDispather(Shutdowm Soket<CloseSoketDispather1.1 Ok/>)
    /// <CloseSoketDispather2.0 Ok/>
    /// <CloseSoketDispather3.0 Ok/> 加入了对象池处理
    /// </summary>
    public class CloseSoketDispather
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static readonly CloseSoketDispather instance = new CloseSoketDispather();

        /// <summary>
        /// 构造单例
        /// </summary>
        public CloseSoketDispather()
        {
            // Because Start runs in the constructor, the static instance has its three loops
            // running by the time Instance returns it. Any other instance built with this public
            // constructor starts its own loops and queues.
            Start();
        }
        /// <summary>
        /// 获取实例
        /// </summary>
        public static CloseSoketDispather Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 等待Shutdown的Socket队列
        /// </summary>
        protected ConcurrentQueue<SocketcloseInfo> ShutdownQueue = new ConcurrentQueue<SocketcloseInfo>();

        /// <summary>
        /// 等待Close的Socket队列
        /// </summary>
        protected ConcurrentQueue<SocketcloseInfo> CloseQueue = new ConcurrentQueue<SocketcloseInfo>();

        /// <summary>
        /// 循环释放占用资源
        /// </summary>
        protected ConcurrentQueue<SocketcloseInfo> DisposeQueue = new ConcurrentQueue<SocketcloseInfo>();

        /// <summary>
        /// Socket对象、属性池
        /// </summary>
        protected BasePool<SocketcloseInfo> Closepool = new BasePool<SocketcloseInfo>(1000, int.MaxValue - 1000, true);
        /// <summary>
        /// 任务是否在运行中
        /// </summary>
        private bool _isRun;

        /// <summary>
        /// 任务是否在运行中
        /// </summary>
        public bool IsRun { get => _isRun; protected set => _isRun = value; }

        /// <summary>
        /// 关闭任务
        /// </summary>
        protected virtual void Start()
        {
            // The three loops have no exit condition. The IsRun guard stops a second Start call on
            // the same instance from launching duplicate loops.
            if (!IsRun)
            {
                Task.Factory.StartNew(CycleShutdown);
                Task.Factory.StartNew(CycleClose);
                Task.Factory.StartNew(CycleDispose);
            }
            IsRun = true;
        }
        /// <summary>
        /// 收集需要关闭的socket对像
        /// </summary>
        /// <param name="socket"></param>
        public void Push(Socket socket)
        {
            if (socket != null)
            {
                // A null socket is ignored and nothing is queued. The wrapper's times are
                // DateTime.MinValue whether it is new or was reset by GaveBack.
                SocketcloseInfo info = Closepool.Pop();
                info.Socket = socket;
                ShutdownQueue.Enqueue(info);
            }
        }

        /// <summary>
        /// 关闭Soket任务
        /// </summary>
        protected void CycleShutdown()
        {
            while (true)
            {
                Shutdown();
            }
        }

        /// <summary>
        /// 关闭用于发送的Soket
        /// 需要在每个Soket的属性上建立关闭队列
        /// </summary>
        protected void Shutdown()
        {
            // One item is handled per call with no pause, so a backlog drains as fast as Shutdown
            // runs. The 100 ms sleep happens only when the queue is empty.
            if (ShutdownQueue.TryDequeue(out SocketcloseInfo info))
            {
                try
                {
                    //告诉目标端（Client-Server）我即将关闭
                    if (info.Socket != null)
                    {
                        // Shutdown with Both stops sending and receiving on the socket before
                        // Close runs in the next stage.
                        info.Socket.Shutdown(SocketShutdown.Both);
                    }

                    //计算关闭时间
                    info.ShutdownTime = DateTime.Now;
                }
                catch (Exception e)
                {
                    LogProvider.Create().Write(EventType.Error, $"关闭sokcet对像时出现异常:{e}");
                }
                finally
                {
                    // If Shutdown throws, ShutdownTime is never set and stays DateTime.MinValue.
                    // Closes then treats the item as already past its wait and closes it on its
                    // next pass.
                    if (info != null)
                    {
                        CloseQueue.Enqueue(info);
                    }
                }
            }
            else
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// 循环关闭任务
        /// </summary>
        protected void CycleClose()
        {
            while (true)
            {
                Closes();
            }
        }

        /// <summary>
        /// 收回Socket
        /// </summary>
        protected void Closes()
        {
            //首先装入容器中
            List<SocketcloseInfo> list = new List<SocketcloseInfo>();
            // The whole queue is drained first, and items still waiting are put back only after
            // the loop. Re-enqueuing inside the loop would make TryDequeue keep returning the same
            // young items, and the loop would not end.
            while (CloseQueue.TryDequeue(out SocketcloseInfo info))
            {
                // Example: a shutdown at t = 0 gives a deadline of t = 1.01 s. A pass at t = 0.6 s
                // keeps the item, and a pass at t = 1.1 s closes it.
                if (info.ShutdownTime.AddSeconds(1.01) < DateTime.Now)
                {
                    Close(info);
                }
                else
                {
                    list.Add(info);
                }
            }
            //重新加入队列
            foreach (var ls in list)
            {
                CloseQueue.Enqueue(ls);
            }
            // The sleep runs after every pass, even a busy one, so this stage checks its queue at
            // most about ten times a second.
            Thread.Sleep(100);
        }

        /// <summary>
        /// 关闭进行发送的Socket
        /// 需要在每个Soket的属性上建立关闭队列
        /// </summary>
        protected void Close(SocketcloseInfo info)
        {
            try
            {
                //关闭Socket
                if (info.Socket != null)
                {
                    // Close releases the connection here, but the Socket object itself is disposed
                    // later by SocketDispose.
                    info.Socket.Close();
                }

                //计算关闭时间
                info.CloseTime = DateTime.Now;
            }
            catch (Exception e)
            {
                LogProvider.Create().Write(EventType.Error, $"关闭sokcet对像时出现异常:{e}");
            }
            finally
            {
                //加入释放队列
                if (info != null)
                {
                    // As in Shutdown, a failed Close leaves CloseTime at DateTime.MinValue, so
                    // Disposes handles that item on its next pass without the extra wait.
                    DisposeQueue.Enqueue(info);
                }
            }
        }

        /// <summary>
        /// 释放资源任务
        /// </summary>
        protected void CycleDispose()
        {
            while (true)
            {
                Disposes();
            }
        }

        /// <summary>
        /// 收回Socket
        /// </summary>
        protected void Disposes()
        {
            //首先装入容器中
            List<SocketcloseInfo> list = new List<SocketcloseInfo>();
            while (DisposeQueue.TryDequeue(out SocketcloseInfo info))
            {
                // This uses the same drain-then-requeue pattern as Closes, timed from CloseTime. A
                // socket that passes both stages normally is therefore disposed at least 2.02
                // seconds after ShutdownTime was stamped.
                if (info.CloseTime.AddSeconds(1.01) < DateTime.Now)
                {
                    SocketDispose(info);
                }
                else
                {
                    list.Add(info);
                }
            }
            //重新加入队列
            foreach (var ls in list)
            {
                DisposeQueue.Enqueue(ls);
            }
            Thread.Sleep(100);
        }

        /// <summary>
        /// 回收Sokcet资源
        /// </summary>
        /// <param name="info"></param>
        protected void SocketDispose(SocketcloseInfo info)
        {
            try
            {
                //在这里才安全的释放占用的资源及文件句柄
                if (info.Socket != null)
                {
                    info.Socket.Dispose();
                }
            }
            catch (Exception e)
            {
                LogProvider.Create().Write(EventType.Error, $"关闭sokcet对像时出现异常:{e}");
            }
            finally
            {
                // GaveBack runs in finally, so the wrapper returns to the pool even when Dispose
                // throws.
                GaveBack(info);
            }
        }

        /// <summary>
        /// 归还对对像，可反复使用
        /// </summary>
        /// <param name="obj"></param>
        protected void GaveBack(SocketcloseInfo obj)
        {
            // Clearing the socket reference and both times keeps a pooled wrapper from holding a
            // disposed socket. Its next use then starts with MinValue times.
            obj.Socket = null;
            obj.ShutdownTime = DateTime.MinValue;
            obj.CloseTime = DateTime.MinValue;
            Closepool.GaveBack(obj);
        }

        /// <summary>
        /// Soket关闭的信息，计算是否到达关闭的等待时间
        /// </summary>
        protected class SocketcloseInfo
        {
            /// <summary>
            /// Soket对像
            /// </summary>
            private Socket _socket;
            /// <summary>
            /// 关闭时间
            /// </summary>
            private DateTime _shutdownTime;

            /// <summary>
            /// 关闭时间
            /// </summary>
            private DateTime _closeTime;
            /// <summary>
            /// Soket变量
            /// </summary>
            public Socket Socket { get => _socket; set => _socket = value; }

            /// <summary>
            /// socket关闭时候的时间
            /// </summary>
            public DateTime ShutdownTime { get => _shutdownTime; set => _shutdownTime = value; }

            /// <summary>
            /// socket 关闭的时间
            /// </summary>
            public DateTime CloseTime { get => _closeTime; set => _closeTime = value; }
        }
    }
}
