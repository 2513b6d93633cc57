/*
 * Pools WaitUdpProcessEntity objects behind one shared instance from Create. Each object is built
 * with a new BaseUdpProtocolEntity, its own IPv4 UDP socket and an endpoint of any address with
 * port 0. Every object the pool creates, at Init or on demand in Pop, therefore also opens an
 * operating-system socket. Init must create the queue before Pop, Push or FreeSize lock it. Pop
 * reuses idle objects first, and Push returns them unchanged.
 */
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
namespace TorsaLin.Utilities.Pool
{
    public class UdpProcessEntityPool
    {
        static UdpProcessEntityPool Instance = null;
        System.Collections.Generic.Queue<WaitUdpProcessEntity> poolQueue;
        /// <summary>
        /// _PoolSize only grows; it counts every object created here, and so every UDP socket
        /// opened.
        /// </summary>
        int _PoolSize;
        public static UdpProcessEntityPool Create()
        {
            if (Instance == null)
            {
                Instance = new UdpProcessEntityPool();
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
                    // The result is the number of objects currently out of the pool, for example 5
                    // after Init(50) and five Pops.
                    result = _PoolSize - poolQueue.Count;
                }
                return result;
            }
        }

        public void Init(int BufferSize)
        {
            if (poolQueue == null)
            {
                poolQueue = new System.Collections.Generic.Queue<WaitUdpProcessEntity>(BufferSize);
                lock (poolQueue)
                {
                    for (int i = 0; i < BufferSize; i++)
                    {
                        // The endpoint starts as any address with port 0.
                        WaitUdpProcessEntity newItem = new WaitUdpProcessEntity() { ProtocolEntity = new BaseUdpProtocolEntity(), Point = new IPEndPoint(System.Net.IPAddress.Any, 0) };
                        _PoolSize++;
                        poolQueue.Enqueue(newItem);
                    }
                }
            }
            else//追加入池对象 
            {
                lock (poolQueue)
                {
                    // A second Init adds only BufferSize minus the idle count: with 30 idle,
                    // Init(50) creates 20 more objects and 20 more sockets.
                    if (poolQueue.Count < BufferSize)
                    {
                        var count = BufferSize - poolQueue.Count; ;
                        for (int i = 0; i < count; i++)
                        {
                            WaitUdpProcessEntity newItem = new WaitUdpProcessEntity() { ProtocolEntity = new BaseUdpProtocolEntity(), Point = new IPEndPoint(System.Net.IPAddress.Any, 0) };
                            _PoolSize++;
                            poolQueue.Enqueue(newItem);
                        }
                    }

                }
            }
        }

        public WaitUdpProcessEntity Pop()
        {
            WaitUdpProcessEntity result;
            lock (poolQueue)
            {
                if (poolQueue.Count > 0)
                    result = poolQueue.Dequeue();
                else
                {
                    result = new WaitUdpProcessEntity() { ProtocolEntity = new BaseUdpProtocolEntity(), Point = new IPEndPoint(System.Net.IPAddress.Any, 0) };
                    _PoolSize++;
                }
            }
            return result;
        }

        public void Push(WaitUdpProcessEntity so)
        {
            lock (poolQueue)
            {
                // Returned objects keep their socket, endpoint and protocol data; nothing is
                // closed or cleared.
                poolQueue.Enqueue(so);
            }
        }
    }
}
