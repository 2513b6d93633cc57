/*
 * Drives the framing and parsing of many SyncReceiver objects from two shared threads, instead of
 * two threads per receiver. Push queues a receiver. The split loop takes one receiver at a time,
 * runs ProcessBytes without sleeping until its raw queue is empty, and then hands it to the parse
 * queue. There the resolve loop runs ParsePortocolItem until the receiver's frame queue is empty.
 * A receiver leaves both queues after one pass, so it must be pushed again for new data. Both
 * loops run until Stop cancels the token.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Diagnostics;
using System.Collections.Concurrent;

namespace TorsaLin.SyncStatus
{
    /// <summary>
    /// 优化过的接收器解析协议多线程 辅助类
    /// </summary>
    public class TaskReceiverProtocolResolve
    {
        /// <summary>
        /// 启动一个线程去处理等待拆分的协议数据缓冲
        /// </summary>
        Task task;



        /// <summary>
        /// 取消信号
        /// </summary>
        /// <remarks></remarks>
        CancellationTokenSource tasksource = null;



        /// <summary>
        /// 接收器对象池
        /// </summary>
        ConcurrentQueue<SyncReceiver> receivesSplicts = new ConcurrentQueue<SyncReceiver>();

        /// <summary>
        /// 解析等待拆分的协议数据缓冲队列
        /// </summary>
        ConcurrentQueue<SyncReceiver> ParseRceeives = new ConcurrentQueue<SyncReceiver>();


        /// <summary>
        /// 线程开始
        /// </summary>
        public bool Start()
        {
            if (task == null ||
                task.IsCanceled ||
                task.IsCompleted ||
                task.IsFaulted)
            {
                tasksource = new CancellationTokenSource();
                CancellationToken token = tasksource.Token;
                // SplictProtocol takes an object, so this overload passes the token as the state
                // argument, which the loop unboxes and polls.
                task = new Task(SplictProtocol, token);
                task.Start();


                // The resolve task is not stored; it ends when the same token is cancelled.
                Task task1 = new Task(ResolveProtocol, token);
                task1.Start();


                return true;
            }
            else
            {
                Console.WriteLine("TorsaLin.SyncStatuss接收器当前正经进行开始解析指令,请不要重复调用");
                Debug.WriteLine("TorsaLin.SyncStatuss接收器当前正经进行开始解析指令,请不要重复调用");
                return false;
            }
        }


        /// <summary>
        /// 停止线程
        /// </summary>
        public bool Stop()
        {
            tasksource?.Cancel();
            // Clearing task lets Start run again at once. The old loops finish their current pass,
            // which may include a 50 ms sleep.
            task = null;
            return true;
        }

        /// <summary>
        /// 批量拆分多线程
        /// </summary>
        /// <param name="obj"></param>
        private void SplictProtocol(object obj)
        {
            CancellationToken token = (CancellationToken)obj;
            while (!token.IsCancellationRequested)
            {
                DoSplicts();
            }
        }


        /// <summary>
        /// 批量解析多线程
        /// </summary>
        /// <param name="obj"></param>
        private void ResolveProtocol(object obj)
        {
            CancellationToken token = (CancellationToken)obj;
            while (!token.IsCancellationRequested)
            {
                DoResolve();
            }
        }


        /// <summary>
        /// 加入接收器对象池
        /// </summary>
        /// <param name="receive"></param>
        public void Push(SyncReceiver receive)
        {

            lock (receivesSplicts)
            {
                receivesSplicts.Enqueue(receive);
            }
        }



        /// <summary>
        /// 批量拆分
        /// </summary>
        public void DoSplicts()
        {
            if (receivesSplicts.Count > 0)
            {
                SyncReceiver item = null;
                receivesSplicts.TryDequeue(out item);

                if (item != null)
                {
                    // A receiver with no raw data is dropped from the pool, not requeued.
                    if (item.ReceiveByteArrayQueue.Count > 0)
                    {
                        // Each call consumes one buffer, and passing false skips the idle sleep.
                        while (item.ReceiveByteArrayQueue.Count > 0)
                        {
                            item.ProcessBytes(false);
                        }

                        lock (ParseRceeives)
                        {
                            // The receiver moves on only after its raw queue is empty, so every
                            // frame it produced is ready for the resolve loop.
                            ParseRceeives.Enqueue(item);
                        }
                    }

                }
            }
            else
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// 批量解析
        /// </summary>
        public void DoResolve()
        {
            if (ParseRceeives.Count > 0)
            {
                SyncReceiver item = null;
                ParseRceeives.TryDequeue(out item);

                if (item != null)
                {
                    // All frames of this receiver are parsed on this thread, in queue order.
                    if (item.ProtocolEntityQueue.Count > 0)
                    {
                        while (item.ProtocolEntityQueue.Count > 0)
                        {
                            item.ParsePortocolItem(false);
                        }
                    }
                }
            }
            else
            {
                Thread.Sleep(50);
            }
        }

    }
}
