/*
 * Keeps a queue of StateObject receive holders whose initial buffers are carved from one shared
 * MemorySegment, with a lazily created shared instance. Init fills the queue once, at
 * construction. Pop dequeues an object or, when the queue is empty, builds an extra one with its
 * own array; Push resets Length and puts an object back. PoolSize counts every object created,
 * while FreeSize counts those currently waiting in the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.DataStructure;

namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    /// StateObject对象池
    /// </summary>
    public class StateObjectPool : IPool
    {
        private static StateObjectPool _instance;

        /// <summary>
        /// 对象池的初始化池大小
        /// </summary>
        private int _poolSize;

        /// <summary>
        /// 每一个StateObject接收数据缓冲区的大小
        /// </summary>
        public int ReceiveMaxBuffSize { get; protected set; }

        #region 公共属性

        /// <summary>
        /// 池大小
        /// </summary>
        public int PoolSize
        {
            get {
                return _poolSize;
            }
        }

        /// <summary>
        /// 剩余可用的对象池数量
        /// </summary>
        public int FreeSize
        {
            get
            {
                return pools.Count;
            }
        }

        /// <summary>
        /// 存储对象池缓冲区列表
        /// </summary>
        public ConcurrentQueue<StateObject> Pools
        {
            get
            {
                return pools;
            }
        }

        /// <summary>
        /// 是否已经初始化过池
        /// </summary>
        public bool IsInitlizePoolSize { get; protected set; }

        /// <summary>
        /// 数据接收池，池中的数据
        /// 初始化时创建的每个 StateObject.ReceiveBuffer 实际指向的都是 DataMemorySegment 中的同一块内存
        /// 只不过通过偏移量来控制可操作的内存片段
        /// </summary>
        public MemorySegment DataMemorySegment { get; protected set; }

        #endregion

        /// <summary>
        /// 创建一个对象池实例
        /// </summary>
        /// <returns></returns>
        public static StateObjectPool Create()
        {
            // The first call builds the shared instance with the default constructor; later calls
            // return that same object.
            return _instance ?? (_instance = new StateObjectPool());
        }

        /// <summary>
        /// 存储对象池缓冲区列表
        /// </summary>
        private ConcurrentQueue<StateObject> pools = new ConcurrentQueue<StateObject>();

        /// <summary>
        /// 不推荐直接调用构造函数
        /// 通常情况下，使用 StateObjectPool.Create()
        /// </summary>
        public StateObjectPool()
        {
            ReceiveMaxBuffSize = 2048; //默认情况下每次接收2048字节的数据
            // Default sizing is three objects per configured terminal, so MaxTerminalCount 100
            // gives 300 objects of 2048 bytes each.
            Init(CoreConfig.Create().MaxTerminalCount * 3);
        }

        /// <summary>
        /// 不推荐直接调用构造函数
        /// 通常情况下，使用 StateObjectPool.Create()
        /// </summary>
        public StateObjectPool(int poolsize,int maxBuffSize = 2048) {
            ReceiveMaxBuffSize = maxBuffSize;
            Init(poolsize);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="poolSize"></param>
        protected void Init(int poolSize)
        {
            // Init is guarded to run once, so an instance's segment and queue are never rebuilt.
            if (IsInitlizePoolSize)
            {
                throw new NotSupportedException("数据接收池不支持,多次初始化");
            }

            DataMemorySegment = new MemorySegment(poolSize, ReceiveMaxBuffSize);
            //连续创建多个指定缓冲区大小的body,最后循环加入到pool队列中
            for (int i = 0; i < poolSize; i++)
            {
                //每创建一个元素时，从内存段中租用一个缓冲区(内存片段)给body
                StateObject body = new StateObject(DataMemorySegment.Rent(),this);
                pools.Enqueue(body);
            }
            // _poolSize is set after filling; from then on Pop raises it for each overflow object.
            _poolSize = poolSize;
            IsInitlizePoolSize = true;
        }

        /// <summary>
        /// 从对象池中获取一个拥有buff的StateObject对象
        /// </summary>
        /// <returns></returns>
        public StateObject Pop()
        {
            StateObject body;
            pools.TryDequeue(out body);
            // TryDequeue leaves body null when the queue is empty, which triggers the fallback
            // allocation.
            if (body == null)
            {
                byte[] temp = new byte[ReceiveMaxBuffSize]; //池中没有可用对象时，新建一个固定大小的缓冲区
                body = new StateObject(new MemoryChunk(temp, 0, temp.Length), this);
                // Interlocked keeps the count exact when several threads overflow at once. The new
                // object carries this pool, so a later Push adds it to the queue and the pool
                // grows.
                Interlocked.Increment(ref _poolSize);
            }
            return body;
        }

        /// <summary>
        /// 把一个StateObject对象放回对象池中
        /// </summary>
        /// <param name="bakcObject"></param>
        public void Push(object bakcObject)
        {
            // Anything that is not a StateObject is ignored; Length is reset so that a reused
            // object does not report the previous receive's size.
            StateObject body = bakcObject as StateObject;
            if (body != null)
            {
                body.Length = 0;
                pools.Enqueue(body);
            }
        }
    }
}
