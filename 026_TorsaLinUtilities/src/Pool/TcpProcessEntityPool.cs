/*
 * Uses the same pooling scheme as for TcpBinaryEntity, here for WaitTcpProcessEntity objects, each
 * created with a new BaseTcpProtocolEntity and Serial 0. Create returns one shared instance, and
 * Init must build the queue before any other call locks it. Pop creates an object on demand when
 * the queue is empty, and Push returns objects without resetting them.
 */
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace TorsaLin.Utilities.Pool
{
    public class TcpProcessEntityPool
    {
        static TcpProcessEntityPool Instance = null;
        System.Collections.Generic.Queue<WaitTcpProcessEntity> poolQueue;
        int _PoolSize;
        /// <summary>
        /// Create builds the instance lazily on its first call; Init is separate and must still be
        /// called.
        /// </summary>
        public static TcpProcessEntityPool Create()
        {
            if (Instance == null)
            {
                Instance = new TcpProcessEntityPool();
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
                    // Counts the objects out of the pool, not the idle ones: PoolSize minus those
                    // waiting in the queue.
                    result = _PoolSize - poolQueue.Count;
                }
                return result;
            }
        }

        public void Init(int BufferSize)
        {
            if (poolQueue == null)
            {
                poolQueue = new System.Collections.Generic.Queue<WaitTcpProcessEntity>(BufferSize);
                lock (poolQueue)
                {
                    for (int i = 0; i < BufferSize; i++)
                    {
                        WaitTcpProcessEntity newItem = new WaitTcpProcessEntity() { ProtocolEntity = new BaseTcpProtocolEntity(), Serial = 0 };
                        _PoolSize++;
                        poolQueue.Enqueue(newItem);
                    }
                }
            }
            else//追加入池对象 
            {
                lock (poolQueue)
                {
                    // Later calls add only the shortfall between the idle count and BufferSize;
                    // existing objects are kept.
                    if (poolQueue.Count < BufferSize)
                    {
                        var count = BufferSize - poolQueue.Count; ;
                        for (int i = 0; i < count; i++)
                        {
                            WaitTcpProcessEntity newItem = new WaitTcpProcessEntity() { ProtocolEntity = new BaseTcpProtocolEntity(), Serial = 0 };
                            _PoolSize++;
                            poolQueue.Enqueue(newItem);
                        }
                    }

                }
            }
        }

        public WaitTcpProcessEntity Pop()
        {
            WaitTcpProcessEntity result;
            lock (poolQueue)
            {
                if (poolQueue.Count > 0)
                    result = poolQueue.Dequeue();
                else
                {
                    // Each on-demand object also counts toward PoolSize, so PoolSize reports all
                    // objects ever created.
                    result = new WaitTcpProcessEntity() { ProtocolEntity = new BaseTcpProtocolEntity(), Serial = 0 };
                    _PoolSize++;
                }
            }
            return result;
        }

        public void Push(WaitTcpProcessEntity so)
        {
            lock (poolQueue)
            {
                // Nothing is reset here: a reused object still holds its previous ProtocolEntity
                // contents and Serial.
                poolQueue.Enqueue(so);
            }
        }
    }
}
