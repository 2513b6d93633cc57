/*
 * Pools TcpBinaryEntity objects, each bundling a client socket, a connection flag and a byte
 * buffer, behind one shared instance from Create. Init must run before Pop, Push or FreeSize,
 * because they lock the queue that Init creates. Pop takes an idle object or makes a new one when
 * none is left, and Push returns it. Every access to the queue is under a lock on the queue
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
namespace TorsaLin.Utilities.Pool
{
    /// <summary>
    /// TCP接收双端队列
    /// </summary>
    public class TcpBinaryEntity
    {
        int _Serial;
        /// <summary>
        /// 长连接:1,短连接：0
        /// </summary>
        public int Serial { get { return _Serial; } set { _Serial = value; } }

        Socket _SocketHandler;
        /// <summary>
        /// 客户端Socket
        /// </summary>
        public Socket SocketHandler { get { return _SocketHandler; } set { _SocketHandler = value; } }

        /// <summary>
        /// 传入的原始数据
        /// </summary>
        byte[] _Data;

        /// <summary>
        /// 接收的字节数据
        /// </summary>
        public byte[] Data { get { return _Data; } set { _Data = value; } }
    }
    public class TcpBinaryEntityPool
    {
        static TcpBinaryEntityPool Instance = null;
        System.Collections.Generic.Queue<TcpBinaryEntity> poolQueue;
        /// <summary>
        /// _PoolSize counts every object this pool has ever created, including those Pop makes on
        /// demand; it never decreases.
        /// </summary>
        int _PoolSize;
        public static TcpBinaryEntityPool Create()
        {
            if (Instance == null)
            {
                Instance = new TcpBinaryEntityPool();
            }
            return Instance;
        }
        /// <summary>
        /// 池大小
        /// </summary>
        public int PoolSize { get { return _PoolSize; } }
        /// <summary>
        /// 空闲数
        /// </summary>
        public int FreeSize
        {
            get
            {
                var result = 0;
                lock (poolQueue)
                {
                    // The result is the number of objects currently handed out: after Init(100)
                    // and three Pops it is 100 - 97 = 3.
                    result = _PoolSize - poolQueue.Count;
                }
                return result;
            }
        }

        public void Init(int BufferSize)
        {
            if (poolQueue == null)
            {
                poolQueue = new System.Collections.Generic.Queue<TcpBinaryEntity>(BufferSize);
                lock (poolQueue)
                {
                    for (int i = 0; i < BufferSize; i++)
                    {
                        TcpBinaryEntity newItem = new TcpBinaryEntity() { Data = new byte[2048], Serial = 0 };
                        _PoolSize++;
                        poolQueue.Enqueue(newItem);
                    }
                }
            }
            else//追加入池对象 
            {
                lock (poolQueue)
                {
                    // A repeat call only tops the idle queue up to BufferSize. With 40 idle,
                    // Init(100) adds 60 and grows PoolSize by 60; with 100 or more idle it adds
                    // nothing.
                    if (poolQueue.Count < BufferSize)
                    {
                        var count = BufferSize - poolQueue.Count; ;
                        for (int i = 0; i < count; i++)
                        {
                            TcpBinaryEntity newItem = new TcpBinaryEntity() { Data = new byte[2048], Serial = 0 }; ;
                            _PoolSize++;
                            poolQueue.Enqueue(newItem);
                        }
                    }

                }
            }
        }

        public TcpBinaryEntity Pop()
        {
            TcpBinaryEntity result;
            lock (poolQueue)
            {
                if (poolQueue.Count > 0)
                    result = poolQueue.Dequeue();
                else
                {
                    // An empty pool never blocks or fails; instead it grows by one entity with a
                    // 2048-byte buffer.
                    result = new TcpBinaryEntity() { Data = new byte[2048], Serial = 0 };
                    _PoolSize++;
                }
            }
            return result;
        }

        public void Push(TcpBinaryEntity so)
        {
            lock (poolQueue)
            {
                // The object goes back as is, with its Socket and Data unchanged, and pushing the
                // same object twice queues it twice.
                poolQueue.Enqueue(so);
            }
        }
    }
}
