/*
 * Queues outgoing API messages for sync points and sends them from one background worker, reusing
 * SyncCommandEntity wrappers through an internal pool. Push(realdata, syncPoint) takes a wrapper
 * from the pool, fills it and enqueues it under a lock on sendQueue. SendToSyncPoint loops over
 * SendWorker, which dequeues one wrapper, serializes its protocol with the parser registered for
 * its MSGSEQ, sends it to the given point or broadcasts it, adds the byte count to sendCount and
 * hands the wrapper back through Push(object). The pool starts with 200 wrappers and grows
 * whenever it runs empty.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using TorsaLin.Utilities.Pool;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities;
using torsaLin.Logs;

namespace TorsaLin.Core.SyncInteractive
{
    /// <summary>
    /// 向数据同步方发送队列
    /// </summary>
    public class SyncDataInteractiveSendBuffer : IPool
    {
        /// <summary>
        /// Running total of serialized bytes sent, not of messages; it is only changed through
        /// Interlocked.Add in SendWorker.
        /// </summary>
        long sendCount = 0;
        AutoResetEvent hand = new AutoResetEvent(false);
        /// <summary>
        /// Shared between callers of Push and the worker thread, so every access locks on the queue
        /// itself; 3000 is only the starting capacity, not a limit.
        /// </summary>
        internal Queue<SyncCommandEntity> sendQueue = new Queue<SyncCommandEntity>(3000);

        protected SyncDataInteractiveSendBuffer()
        {
            // The pool is filled without locking, which works only because this runs in the
            // constructor before the worker thread starts and before any caller can reach the
            // instance.
            InitalizePool();
            TaskEx task = new TaskEx(SendToSyncPoint)
            {
                AutoReRun = true,
                StartTime = DateTime.Now,
                ThreadName = "SyncDataInteractiveSendBuffer ,从incom发送到其它数据同步节点的线程"
            };
            task.Start();
            ThreadManager.Instance.Add(task);
        }


        /// <summary>
        /// The static initializer runs the constructor once, on first use of the type, so the send
        /// thread starts at that moment.
        /// </summary>
        private static readonly SyncDataInteractiveSendBuffer instance = new SyncDataInteractiveSendBuffer();

        public static SyncDataInteractiveSendBuffer Instance
        {
            get
            {
                return instance;
            }
        }

        public long SendCount
        {
            get
            {
                return sendCount;
            }
        }

        /// <summary>
        /// 向刊于 终端 进行 交互
        /// </summary>
        /// <param name="command"></param>
        public void Push(TorsaLin.Utilities.Protocol.BaseTcpProtocolEntity realdata, SyncPoint syncPoint)
        {
            // A message without a UserFlag gets "TorsaLin," plus a new GUID, written into the
            // caller's object; an existing flag is kept as it is.
            if (string.IsNullOrEmpty(realdata.UserFlag))
            {
                realdata.UserFlag = "TorsaLin," + Guid.NewGuid();
            }
            SyncCommandEntity cmd = this.Pop();
            cmd.Protocol = realdata;
            // A null syncPoint is allowed and makes SendWorker broadcast the message instead of
            // sending it to one point.
            cmd.Client = syncPoint;
            lock (sendQueue)
            {
                sendQueue.Enqueue(cmd);
            }
        }
        /// <summary>
        /// 命令等待回收队列
        /// </summary>
        protected Queue<SyncCommandEntity> poolQueue = new Queue<SyncCommandEntity>(3000);
        /// <summary>
        /// 从池中获取一个元素
        /// </summary>
        /// <returns></returns>
        protected SyncCommandEntity Pop()
        {
            lock (poolQueue)
            {
                // When the pool is empty a new wrapper is created with Pool set to this buffer, so
                // it can come back through Push(object); the pool therefore has no upper bound.
                if (poolQueue.Count > 0)
                {
                    return poolQueue.Dequeue();
                }
                else
                {
                    return new SyncCommandEntity()
                    {
                        Pool = this
                    };
                }
            }
        }
        /// <summary>
        /// 馈送回流到池
        /// </summary>
        /// <param name="bakcObject"></param>
        public void Push(object bakcObject)
        {
            // Throws InvalidCastException for anything that is not a SyncCommandEntity; clearing
            // the references keeps pooled wrappers from holding old protocols and sync points.
            var cmd = (SyncCommandEntity)bakcObject;
            cmd.Protocol = null;
            cmd.Client = null;
            cmd.TerminalCode = 0;
            lock (poolQueue)
            {
                poolQueue.Enqueue(cmd);
            }
        }
        /// <summary>
        /// 初始化指令池子
        /// </summary>
        protected void InitalizePool()
        {
            Enumerable.Range(1, 200).ToList().ForEach((o) =>
            {
                poolQueue.Enqueue(new SyncCommandEntity()
                {
                    Pool = this
                });
            });
        }
        /// <summary>
        /// 发送完成统计
        /// </summary>
        /// <param name="obj"></param>
        protected void Statistical(SyncCommandEntity obj)
        {
        }


        void SendToSyncPoint()
        {
            // Never exits: an exception from one send is logged and the loop goes on with the next
            // item.
            while (true)
            {
                try
                {
                    SendWorker();
                }
                catch (Exception e)
                {
                    LogProvider.Create().Write(EventType.Warning, string.Format(
                      " 方法SyncDataInteractiveSendBuffer.SendToSyncPoint(),出现末处理异常:{0}", e.ToString()));
                }
            }
        }

        void SendWorker()
        {
            // Only the dequeue is under the lock, so serializing and sending do not block
            // producers calling Push.
            SyncCommandEntity cmd = null;
            lock (sendQueue)
            {
                if (sendQueue.Count > 0)
                {
                    cmd = sendQueue.Dequeue();
                }
            }
            if (cmd == null)
            {
                // An empty queue is polled every 5 ms.
                Thread.Sleep(5);
                return;
            }
            TorsaLin.Utilities.Protocol.BaseTcpProtocolEntity apiProtocol = cmd.Protocol;
            ITcpParse parse = TorsaLin.API.Protocols.PluginModulesManager.Instance.GetTcpParse(apiProtocol.MSGSEQ);
            if (parse != null)
            {
                var by = parse.Create(apiProtocol);
                if (cmd.Client != null)
                {
                    SyncPointManager.Instance.Send(cmd.Client, by, true);
                }
                else
                {
                    // With no target point, the two configuration messages are broadcast to
                    // command-line tool points and every other message type to terminal event
                    // points.
                    if (apiProtocol.MSGSEQ == (int)TorsaLin.API.Protocols.APIProtocolType.GroupParameterSet
                    || apiProtocol.MSGSEQ == (int)TorsaLin.API.Protocols.APIProtocolType.SystemConfigSet)
                    {
                        SyncPointManager.Instance.Broadcast(by, SyncPointType.CommandLineTool);
                    }
                    else
                    {
                        SyncPointManager.Instance.Broadcast(by, SyncPointType.TerminalEvent);
                    }
                }
                Interlocked.Add(ref sendCount, by.Length);
                Statistical(cmd);
                // A single-argument call resolves to Push(object), which clears the wrapper and
                // returns it to the pool.
                Push(cmd);
            }
            else
            {
                LogProvider.Create().Write(EventType.Warning, string.Format(
                    "torsalin 指令数据发送到 torsalin.api 时出现问题, 未能将 torsalin.api  中的MSGSEQ:{0},找到合适的解析方法,  方法SyncDataInteractiveSendBuffer.SendToSyncPoint()", apiProtocol.MSGSEQ));
            }
        }


    }
}
