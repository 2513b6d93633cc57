/*
 * Runs two background loops that move TCPReceiver objects through a two-step pipeline. Push queues
 * a receiver, and the split loop drains its byte queue with ProcessBytes before passing it to the
 * parse queue. The resolve loop then calls ParsePortocolItem until the receiver's protocol queue
 * is empty. Both loops poll one shared cancellation token, so Stop ends both and Start can then
 * build a fresh pair.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace TorsaLin.Forward.Connection
{
    /// <summary>
    /// 取得一个任务
    /// </summary>
    public class TaskReceiverProtocolResolve
    {
        /// <summary>
        /// 监控任务取消
        /// </summary>
        CancellationTokenSource tasksource = null;
        /// <summary>
        /// 任务
        /// </summary>
        Task task;
        /// <summary>
        /// 数据包拆分
        /// </summary>
        ConcurrentQueue<TCPReceiver> receivesSplicts = new ConcurrentQueue<TCPReceiver>();
        /// <summary>
        /// 解析包
        /// </summary>
        ConcurrentQueue<TCPReceiver> ParseRceeives = new ConcurrentQueue<TCPReceiver>();
        /// <summary>
        /// 开始解析指令,重新开始循环
        /// </summary>
        public bool Start()
        {
            //如果任务没建立则建立
            //如果任务被取消了则重建
            if (task == null || task.IsCanceled || task.IsCompleted || task.IsFaulted)
            {
                // Only the split task is stored, so the check above tracks that task alone. The
                // resolve task starts alongside it and stops through the same token.
                tasksource = new CancellationTokenSource();
                CancellationToken token = tasksource.Token;
                //拆分数据包协议，将大于1024的内容进行拆包并加入解析队列
                task = new Task(SplictProtocol, token);
                // The token is passed as the task's state object because the loop method takes an
                // object. SplictProtocol casts it back and checks IsCancellationRequested on each
                // pass.
                task.Start();
                //解析数据包协议
                Task resolve = new Task(ResolveProtocol, token);
                resolve.Start();
                return true;
            }
            else
            {
                // A second Start while the split task is still running prints this message and
                // returns false without starting more loops.
                System.Console.WriteLine("TorsaLin.Forward服务端模式接收器当前正经进行开始解析指令,请不要重复调用");
                System.Diagnostics.Debug.WriteLine("TorsaLin.Forward服务端模式接收器当前正经进行开始解析指令,请不要重复调用");
                return false;
            }
            
        }
        /// <summary>
        /// 停止解析指令
        /// </summary>
        public bool Stop()
        {
            tasksource?.Cancel();
            // Clearing task lets the next Start call create new loops even if the cancelled ones
            // are still finishing their current pass.
            task = null;
            return true;
        }
        /// <summary>
        /// 协议拆包任务
        /// </summary>
        /// <param name="obj"></param>
        void SplictProtocol(object obj)
        {
            while (!((CancellationToken)obj).IsCancellationRequested)
            {
                DoSplicts();
            }
        }

        /// <summary>
        /// 解析协议任务
        /// </summary>
        /// <param name="obj"></param>
        void ResolveProtocol(object obj)
        {
            while (!((CancellationToken)obj).IsCancellationRequested)
            {
                DoResolve();
            }
        }
        /// <summary>
        /// 加入任务
        /// </summary>
        /// <param name="receive"></param>
        public void Push(TCPReceiver receive)
        {
            lock (receivesSplicts)
            {
                //加入任务
                receivesSplicts.Enqueue(receive);
            }
        }
        /// <summary>
        /// 做拆包处理
        /// 为什么要解剖包呢
        /// 是为了减少解析包的时间，确保在最短时间内
        /// 解析出所有的协议
        /// </summary>
        public void DoSplicts()
        {
            TCPReceiver item;
            // The 50 ms sleep happens only when nothing is queued. When work is waiting, the loop
            // goes straight on to the next item.
            if (receivesSplicts.Count > 0)
            {
                //加入任务
                item = null;
                receivesSplicts.TryDequeue(out item);
                // A receiver whose byte queue is already empty, such as a repeat entry after an
                // earlier pass drained it, is dropped here and not forwarded to the parse queue.
                if (item != null)
                {
                    //item中有数据并且开启了解析协议
                    //执行拆包任务，执行完毕后加入另外一个队列
                    if (item.ReceiveByteArrayQueue.Count > 0)
                    {
                        while (item.ReceiveByteArrayQueue.Count > 0)
                        {
                            // All pending byte chunks are processed before the receiver moves on,
                            // so the parse queue gets it once per batch.
                            item.ProcessBytes();
                        }
                        //是否有协议待解析，如果有的话加入队列
                        lock (ParseRceeives)
                        {
                            ParseRceeives.Enqueue(item);
                        }
                    }
                }

            }
            else
            {
                //休息一会
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// 执行协议解析任务
        /// 为什么要解剖包呢
        /// 是为了减少解析包的时间，确保在最短时间内
        /// 解析出所有的协议
        /// </summary>
        public void DoResolve()
        {
            if (ParseRceeives.Count > 0)
            {
                TCPReceiver item;
                //加入任务
                item = null;
                ParseRceeives.TryDequeue(out item);
                if (item != null)
                {
                    //item中有数据并且开启了解析协议
                    if (item.ProtocolEntityQueue.Count > 0)
                    {
                        while (item.ProtocolEntityQueue.Count > 0)
                        {
                            // The receiver is not re-queued afterwards. Entries that ProcessBytes
                            // adds later reach this loop only when the receiver is pushed again.
                            item.ParsePortocolItem();
                        }
                    }
                }

            }
            else
            {
                //休息一会
                Thread.Sleep(50);
            }
        }
    }
}
