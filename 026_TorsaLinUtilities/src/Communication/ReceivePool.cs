/*
 * Keeps a queue of ReceiveUdpObject receive buffers cut from one MemorySegment, so UDP receives
 * can reuse memory. Init runs once from a constructor, rents one chunk per object and gives each
 * object a reference back to this pool. When the queue is empty, Pop falls back to a fresh heap
 * buffer with no pool reference and counts it in PoolSize; Push accepts any object back into the
 * queue.
 */
using System.Collections.Concurrent;
using System.Threading;
using torsaLin.Logs;
using TorsaLin.Utilities.DataStructure;
using TorsaLin.Utilities.Pool;

namespace TorsaLin.Utilities.Communication
{
    public class ReceivePool : IPool
    {
        private int _poolSize;
        private int receiveMaxBuffSize = 2048;
        /// <summary>
        /// 接收缓冲区大小
        /// </summary>
        public int ReceiveMaxBuffSize
        { get { return receiveMaxBuffSize;} 
            protected set { receiveMaxBuffSize = value; } }
        private ConcurrentQueue<ReceiveUdpObject> pools = new ConcurrentQueue<ReceiveUdpObject>(); 
        public ReceivePool()
        {
            ReceiveMaxBuffSize = 2048;
            Init((CoreConfig.Create().MaxTerminalCount*3));
        }

        public ReceivePool(int poolsize, int maxBuffSize = 2048)
        {
            ReceiveMaxBuffSize = maxBuffSize;
            Init(poolsize);
        }

        public int PoolSize
        {
            get
            {
                return _poolSize;
            }
        }

        /// <summary>
        /// 池剩下的空闲数据
        /// </summary>
        public int FreeSize
        {
            // Counts objects that were taken and not yet returned. With 300 created and 5 popped,
            // it gives 300 − 295 = 5.
            get { return _poolSize - pools.Count; }
        }

        public ConcurrentQueue<ReceiveUdpObject> Pools
        {
            get { return pools; }
        }

        public bool IsInitlizePoolSize { get; protected set; }
        public MemorySegment DataMemorySegment { get; protected set; }

        protected void Init(int poolSize)
        {
            // A second call would rent a new segment and double the queue, so it is refused.
            if (IsInitlizePoolSize)
            {
                throw new System.NotSupportedException("数据接收池不支持,多次初始化");
            }
            DataMemorySegment = new MemorySegment(poolSize, ReceiveMaxBuffSize);

            for (int i = 0; i < poolSize; i++)
            {
                var obj = new ReceiveUdpObject(DataMemorySegment.Rent(), this);
                pools.Enqueue(obj);
            }
            _poolSize = poolSize;
            IsInitlizePoolSize = true;
        }

        /// <summary>
        ///     从缓冲区中取一个Socket 对象
        /// </summary>
        public ReceiveUdpObject Pop()
        {
            ReceiveUdpObject obj;
            pools.TryDequeue(out obj);
            if (obj == null)
            {
                var data = new byte[ReceiveMaxBuffSize];
                // The extra object has no pool reference but is counted in _poolSize. For example,
                // a 301st Pop on a 300-object pool makes PoolSize 301.
                obj = new ReceiveUdpObject(new MemoryChunk(data, 0, data.Length), null);
                Interlocked.Increment(ref _poolSize);
            }
            return obj;
        }

        /// <summary>
        ///     把一个使用完成后的Socket对象重新放回缓冲区
        /// </summary>
        public void Push(ReceiveUdpObject so)
        {
            pools.Enqueue(so);
        }

        public void Push(object bakcObject)
        {
            // Objects of any other type are ignored.
            var ub = bakcObject as ReceiveUdpObject;
            if (ub != null)
            {
                pools.Enqueue(ub);
            }
        }
    }
}
