/*
 * Spreads outgoing sends over a fixed set of worker loops, each with its own queue. Start creates
 * SendThreadNumber partitions (4 by default for the shared Instance) and starts a CycleSend loop
 * for each. Push fills a pooled RealRecord and picks a partition from the hash of an
 * identification code, so all records for one code pass through one queue in arrival order. Each
 * worker dequeues a record, calls the caller-supplied SendHandler, then clears the record and
 * returns it to the pool. Start must run before Push, since the partition dictionary is only
 * created in Start.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Pool;

namespace TorsaLin.Forward.Connection
{

    /// <summary>
    /// 发送辅助多线程处理
    /// 2014-11-21 V1.2
    /// </summary>
    public class MultiplySendHelper
    {
        /// <summary>
        /// 单例模式
        /// </summary>
        static readonly MultiplySendHelper instance = new MultiplySendHelper();

        /// <summary>
        /// 数据发送任务队列
        /// </summary>
        internal ConcurrentDictionary<int, RealRecordTask<RealRecord>> TaskDic;
        /// <summary>
        /// 发送发线程数量
        /// </summary>
        int _sendThreadNumber;
        /// <summary>
        /// 发送发线程数量
        /// </summary>
        public int SendThreadNumber { get => _sendThreadNumber; private set => _sendThreadNumber = value; }
        /// <summary>
        /// 对象池
        /// </summary>
        BasePool<RealRecord> pool = new BasePool<RealRecord>();
        /// <summary>
        /// 构造函数
        /// 默认使用4，合理的修改大小
        /// 1、进行优化
        /// 2、减少发送线程的切换
        /// </summary>
        /// <param name="threadNumber"></param>
        /// <remarks>
        /// 发送的线程，有几台终端设备一般就可以这么大</remarks>
        /// <remarks>也可以使用通道的方式，但会给管理通道带来很多问题</remarks>
        public MultiplySendHelper(int threadNumber = 4)
        {
            _sendThreadNumber = threadNumber;
        }
        /// <summary>
        /// 取得实例
        /// </summary>
        public static MultiplySendHelper Instance
        {
            get { return instance; }
        }
        /// <summary>
        /// 数据发送队列
        /// </summary>
        /// <returns></returns>
        protected RealRecordTask<RealRecord> RecordBufferCreate(int index)
        {
            //如果不存队列就创建发送队列并开启任务
            RealRecordTask<RealRecord> info;
            // The lock and TryAdd give each partition index at most one worker. If the index
            // already exists, the new task object is returned but never started.
            lock (TaskDic)
            {
                info = new RealRecordTask<RealRecord>
                {
                    TagName = index.ToString(),
                    Splict = index
                };
                info.Task = new TaskEx(CycleSend, info, new CancellationTokenSource());
                if (TaskDic.TryAdd(index, info))
                {
                    info.Task.Start();
                }
            }
            return info;
        }
        /// <summary>
        /// 启动数据收发送任务.负责每个终端通讯处理
        /// </summary>
        protected void CycleSend(object o)
        {
            RealRecordTask<RealRecord> task = (RealRecordTask<RealRecord>)o;
            // Setting IsWorking to false lets each worker finish its current pass and exit. A
            // later Start call does not restart the workers, because TaskDic is already set.
            while (IsWorking)
            {
                CycleSendToClient(task.Queuedata);
            }
        }
        /// <summary>
        /// 发送到客户端
        /// </summary>
        /// <remarks>移除了等待接收响应的RequestAcyn_New方法！</remarks>
        protected void CycleSendToClient(ConcurrentQueue<RealRecord> queue)
        {
            RealRecord info = null;
            try
            {
                //建议使用ReceiveRecord
                queue.TryDequeue(out info);
                // An empty queue makes the worker sleep 50 ms before polling again.
                if (info == null)
                {
                    Thread.Sleep(50);
                    return;
                }
                //支持TCP和UDP通讯
                if (info.ProtocolType == ProtocolType.Tcp)
                {
                    // TCP records are sent only while the socket reports Connected, whereas UDP
                    // records need only a non-null socket.
                    if (info.SocketHandler != null && info.SocketHandler.Connected)
                    {
                        SendHandler(info.Sendbuffer, info.SocketHandler, info.EndPoint);
                    }
                }
                // Records of any protocol type other than TCP or UDP are not sent, but the finally
                // block still resets and pools them.
                if (info.ProtocolType == ProtocolType.Udp)
                {
                    if (info.SocketHandler != null)
                    {
                        SendHandler(info.Sendbuffer, info.SocketHandler, info.EndPoint);
                    }
                }
            }
            catch (Exception)
            {
                //单次发送失败不影响后续队列处理
            }
            finally
            {
                // Every field is cleared before the record goes back, even when SendHandler threw,
                // so the pool never hands out a record still pointing at an old buffer or socket.
                if (info != null)
                {
                    //重置一下
                    info.ProtocolType = ProtocolType.Unknown;
                    info.Sendbuffer = null;
                    info.EndPoint = null;
                    info.SocketHandler = null;
                    Pool.GaveBack(info);
                }
            }
        }
        /// <summary>
        /// 自定义的发送方式
        /// </summary>
        /// <remarks>发送函数定义</remarks>
        public Func<Byte[], Socket, EndPoint, bool> SendHandler { get; set; }
        /// <summary>
        /// 开启收发服务
        /// </summary>
        public void Start()
        {
            // TaskDic doubles as the started flag, since the factory runs only while it is null.
            // IsWorking is set before the partitions are created so that the first CycleSend loops
            // do not exit at once.
            LazyInitializer.EnsureInitialized(ref TaskDic, () =>
            {
                IsWorking = true;
                // SendThreadNumber serves as both the concurrency level and the initial capacity.
                TaskDic = new ConcurrentDictionary<int, RealRecordTask<RealRecord>>(SendThreadNumber, SendThreadNumber);
                Enumerable.Range(0, SendThreadNumber).ToList().ForEach((index) => RecordBufferCreate(index));
                return TaskDic;
            });
        }
        /// <summary>
        /// 添加待发送数据
        /// </summary>
        /// <param name="identificationCode"></param>
        /// <param name="socketHandler"></param>
        /// <param name="ep"></param>
        /// <param name="sendbuff"></param>
        /// <param name="protocolType"></param>
        public void Push(string identificationCode, Socket socketHandler, EndPoint ep, Byte[] sendbuff, ProtocolType protocolType = ProtocolType.Tcp)
        {
            // Pop supplies the record that a worker later returns to the pool through GaveBack.
            RealRecord info = Pool.Pop();
            info.Sendbuffer = sendbuff;
            info.SocketHandler = socketHandler;
            info.EndPoint = ep;
            info.ProtocolType = protocolType;
            //取得Hash
            var hash = identificationCode.GetHashCode() & int.MaxValue;
            // Masking with int.MaxValue clears the sign bit so the modulo is never negative.
            // Example: a hash of -7 becomes 2147483641, and with 4 partitions 2147483641 % 4 = 1,
            // so the record goes to partition 1.
            int code = hash % TaskDic.Count;
            //按Hash找到一个队列
            var task = TaskDic[code];
            //投递到数据
            lock (task.Queuedata)
            {
                task.Queuedata.Enqueue(info);
            }
        }
        /// <summary>
        /// 对像池-数据收发
        /// </summary>
        public BasePool<RealRecord> Pool
        {
            get
            {
                return pool;

            }
        }
        /// <summary>
        /// 线程是否顺利工作
        /// </summary>
        private bool _isWorking;
        /// <summary>
        /// 是否继续工作
        /// </summary>
        public bool IsWorking
        {
            get { return _isWorking; }
            set { _isWorking = value; }
        }
    }

}
