/*
 * Forwards real-time data received from terminals to other synchronisation points in two queue
 * stages. The public Push spreads entities over two worker loops by terminal code. Each worker
 * converts its entity with the loaded translation, serialises it once with the TCP parser, and
 * enqueues the bytes on a per-tag queue, creating that queue's SendToDisk loop on first use.
 * SendToDisk drains its queue in batches of about 120 KB. ApiSave points are written through
 * RealSendBytesToDisk for later sending; all other points are joined per tag and sent at once
 * through SyncPointManager. Queue entries are recycled through pools between the stages.
 */
using TorsaLin.API.Protocols;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.API.Protocols.Parses;
using TorsaLin.Core.SyncInteractive;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Protocol.Manager;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Logs;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using torsaLin.Logs;
using TorsaLin.Core.TerminalSend.MappedFile;
using RealtimeUpEntity = TorsaLin.API.Protocols.Entitys.RealtimeUpEntity;

namespace TorsaLin.Core.TerminalSend
{
    /// <summary>
    /// A single shared instance; it is also the IPool that entities from Pop and the per-tag Push
    /// overloads return to.
    /// </summary>
    public class RealDataTransmissionSendBuffer : IPool
    {

        /// <summary>
        /// 队列任务
        /// </summary>
      internal ConcurrentDictionary<string, RealSyncPointData> dicTagTasks = new ConcurrentDictionary<string, RealSyncPointData>();


      internal DateTime startTime = DateTime.Now;

      /// <summary>
      /// Count of frames forwarded so far; it is incremented with Interlocked both here and by the
      /// send loops in RealSendBytesToDisk.
      /// </summary>
      internal long sendCount = 0;

      /// <summary>
      /// Created on first use of the type, which starts the two worker loops and hooks terminal
      /// registration.
      /// </summary>
      private static readonly RealDataTransmissionSendBuffer instance = new RealDataTransmissionSendBuffer();

      /// <summary>
      /// 
      /// </summary>
       protected RealDataTransmissionSendBuffer()
       {
           // Field initializers have already run at this point, so poolQueue, ParseTasks and
           // realDesk already exist.
           InitalizePool();
           // If either lookup returns null, each worker logs an error at its first check and
           // returns, and nothing is forwarded.
           translation = PluginRefrectionManager.Instance.GetTranslation(12);
           parse = PluginModulesManager.Instance.GetTcpParse(60074);
           //创建发送线程
           Enumerable.Range(0, 2).ToList().ForEach(index =>
           {
               // Two workers are created under keys 0 and 1; the public Push picks one of them by
               // terminal code.
               RealSyncPointData data = new RealSyncPointData();
               TaskEx task = new TaskEx(SendToSyncPoint,data, new System.Threading.CancellationTokenSource()) { AutoReRun = true, StartTime = DateTime.Now, ThreadName = "RealDataTransmissionSendBuffer ,从incom将实时数据.发送到其它数据同步节点的线程" +index};
               data.Task = task;
               ParseTasks.TryAdd(index, data);
               task.Start();
               ThreadManager.Instance.Add(task);
           });

           // When a terminal registers, RealSendBytesToDisk may start or restart the disk-drain
           // loop for that point.
           SyncDataInteractiveSupervise.Instance.OnTerminalRegistAction = realDesk.RegistTerminal;
       }

       public static RealDataTransmissionSendBuffer Instance
       {
           get { return instance; }
       }

       public long SendCount
       {
           get { return sendCount; }
           set { sendCount = value; }
       }

       /// <summary>
       /// 创建突独队列
       /// </summary>
       /// <param name="syncPoint"></param>
       /// <returns></returns>
       protected RealSyncPointData TagBufferCreate(SyncPoint syncPoint)
       {
           // Both callers invoke this only after finding no entry while holding the dicTagTasks
           // lock. Monitor locks are reentrant, so locking again here does not block, and TryAdd
           // then succeeds and starts the tag's SendToDisk loop.
           RealSyncPointData intask = null;
           lock (this.dicTagTasks)
           {
               intask = new RealSyncPointData { TagName = syncPoint.TagName, SyncPoint = syncPoint };
               //创建发送线程
               if (this.dicTagTasks.TryAdd(syncPoint.TagName, intask))
               {
                   intask.Task = new TaskEx(this.SendToDisk, intask, new System.Threading.CancellationTokenSource());
                   intask.Task.Start();
               }
           }
           return intask;
       }
        /// <summary>
        /// 压入实时数据到转发缓冲区
        /// </summary>
        /// <param name="realdata">InCom实时数据</param>
        /// <param name="transmission">转发目标的同步点</param>
        public void Push(TorsaLin.Entities.UnitEntities.RealtimeUpEntity realdata, Dictionary<string, SyncPoint> transmission)
        {

            //从对象池 抽出一个对象
           RealDataToSyncPointEntity syncentity = realPool.Pop();

            // When realPool hands out nothing, a new entity is bound to realPool so it returns
            // there after use.
            if (syncentity == null)
            {
                syncentity = new RealDataToSyncPointEntity() { Pool = realPool };
            }
            syncentity.Protocol = realdata;
            syncentity.TerminalCode = realdata.TerminalCode;
            syncentity.Transmission = transmission;


           

           // The same terminal code always maps to the same worker, so one terminal's data stays
           // in order. With 2 workers, code 7 goes to worker 1 and code 10 goes to worker 0.
           int index = (int)(syncentity.TerminalCode % ParseTasks.Count);
           RealSyncPointData parseTask = this.ParseTasks[index];
            //压入发送队列
           lock (parseTask.Queuedata)
           {
               // Queue<T> is not thread-safe, so producers and the worker all lock on the queue
               // itself.
               parseTask.Queuedata.Enqueue(syncentity);
           }
        }


        /// <summary>
        /// Second stage: each target sync point gets its own entity carrying the serialised frame,
        /// queued under the point's TagName.
        /// </summary>
        protected void Push(TorsaLin.API.Protocols.Entitys.RealtimeUpEntity realdata, SyncPoint syncPoint, byte[] sendBytes)
        {
            // These entities come from poolQueue and go back through Push(object), which is
            // separate from realPool.
            RealDataToSyncPointEntity data = Pop();
            if (data == null)
            {
                data = new RealDataToSyncPointEntity { Pool = this };
            }
            data.SyncPoint = syncPoint;
            data.ToSendBytes = sendBytes;
            data.TerminalCode = realdata.TerminalCode;

            RealSyncPointData syncData = null;
            // The lookup and the creation share one lock, so two workers cannot create two queues
            // for the same tag.
            lock (dicTagTasks)
            {
                dicTagTasks.TryGetValue(syncPoint.TagName,out syncData);
                if (syncData == null)
                {
                    syncData = TagBufferCreate(syncPoint);
                }
            }
            // Only that tag's SendToDisk loop dequeues from this queue.
            lock (syncData.Queuedata)
            {
                syncData.Queuedata.Enqueue(data);
            }
        }

        /// <summary>
        /// Queues the entity without bytes; CycleToDisk skips entries that have no ToSendBytes, so
        /// these are only returned to the pool.
        /// </summary>
        protected void Push(TorsaLin.Entities.UnitEntities.RealtimeUpEntity realdata, SyncPoint syncPoint)
        {
            RealDataToSyncPointEntity data = Pop();
            if (data == null)
            {
                data = new RealDataToSyncPointEntity { Pool = this };
            }
            data.Protocol = realdata;
            data.SyncPoint = syncPoint;
            data.TerminalCode = realdata.TerminalCode;

            RealSyncPointData syncData = null;
            lock (dicTagTasks)
            {
                dicTagTasks.TryGetValue(syncPoint.TagName, out syncData);
                if (syncData == null)
                {
                    syncData = TagBufferCreate(syncPoint);
                }
            }
            lock (syncData.Queuedata)
            {
                syncData.Queuedata.Enqueue(data);
            }
        }

        protected RealDataToSyncPointEntity Pop()
        {
            lock (this.poolQueue)
            {
                // Falls back to a new entity when the pool is empty, so this method does not
                // return null.
                return this.poolQueue.Count>0?this.poolQueue.Dequeue():new RealDataToSyncPointEntity { Pool = this };
            }
        }

        public void Push(object bakcObject)
        {
            // Fields are cleared before pooling, so a reused entity carries no old frame or
            // target. Once 20,000 entities are held, further returned entities are not kept.
            RealDataToSyncPointEntity data = (RealDataToSyncPointEntity)bakcObject;

            data.Protocol= null;
            data.SyncPoint = null;
            data.TerminalCode = 0;
            data.ToSendBytes = null;
            data.Transmission = null;

            lock (this.poolQueue)
            {
                if (this.poolQueue.Count < 20000)
                {
                    this.poolQueue.Enqueue(data);
                }
            }
        }

        protected void InitalizePool()
        {
            // Range(1, 200) yields 200 values, so 200 entities are created in advance.
            Enumerable.Range(1, 200).ToList().ForEach(o =>
            {
                poolQueue.Enqueue(new RealDataToSyncPointEntity { Pool = this });
            });
        }

        protected void Statistical(RealDataToSyncPointEntity obj)
        {
        }


        #region 队列发送任务

        /// <summary>
        /// 与其它实时数据同步节点之间 队列发送线程
        /// </summary>
        /// <param name="o"></param>
        private void SendToSyncPoint(object o)
        {
            // Each of the two workers runs this method. Without a translation or a parser it logs
            // once and returns, which ends that worker.
            RealSyncPointData data = (RealSyncPointData)o;

            if (translation == null)
            {
                LogProvider.Create().Write(EventType.Error, string.Format("torsalin->torsalin.api 实时数据互转类型没有加载,没有找到对应的转换方法 " +
                    "RealDataTransmissionSendBuffer.SendToSyncPoint()"));
                return;
            }

            if (parse == null)
            {
                LogProvider.Create().Write(EventType.Error, string.Format("torsalin.api 实时数据互解析方法没有加载,RealDataTransmissionSendBuffer.SendToSyncPoint()"));
                return;
            }
            // Runs for the life of the process; an exception is logged and the loop moves on to
            // the next entity.
            while (true)
            {
                try
                {
                    CycleWorker(data.Queuedata);
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.SystemError,string.Format("方法RealDataTransmissionSendBuffer.CycleWorker(),{0}",ex));
                }
            }
        }
        /// <summary>
        /// 队列发送线程执行方法
        ///不断的调用 CycleWorker 方法
        /// </summary>
        /// <param name="parseQueue"></param>
        private void CycleWorker(Queue<RealDataToSyncPointEntity> parseQueue)
        {

            RealDataToSyncPointEntity queueData = null;
            // Takes one entity per call; an empty queue costs a 5 ms sleep, so the loop does not
            // spin.
            lock (parseQueue)
            {
                if (parseQueue.Count > 0)
                {
                    queueData = parseQueue.Dequeue();
                }
            }
            if (queueData == null) { Thread.Sleep(5); return; }

            // realData is filled in place and returned to ruRealpool at the end of this call. The
            // per-target Push reads only its TerminalCode, so no queued entity keeps a reference
            // to it.
            RealtimeUpEntity poolData = ruRealpool.Pop();

            RealtimeUpEntity realData = poolData == null?new RealtimeUpEntity():poolData;

			var syncobj = translation.GetTorsaLinAPIEntity(queueData.Protocol, realData);
            if (syncobj as RealtimeUpEntity != null)  //转换之后类型不会改变,如果无法转换则会返回null
            { 

                if (queueData.Transmission != null)
                {
                    // The frame is serialised once, and the same byte array is shared by every
                    // target sync point, so no consumer may change it.
                    byte[] bytes = parse.Create(syncobj);
                    // Values.ToArray takes a snapshot before iterating.
                    foreach (var syncPoint in queueData.Transmission.Values.ToArray())
                    {
                        Push(realData,syncPoint,bytes);
                    }
                }
            }
            else
            {
                LogProvider.Create().Write(EventType.SystemError, string.Format("torsalin 实时数据转发到incom.api 时出现问题, 未能将 torsalin.api 类型转换为 RealtimeUpEntity, " +
             " 方法RealDataTransmissionSendBuffer.CycleWorker()"));
            }

            // Both pooled objects are released whether or not the translation succeeded.
            this.ruRealpool.Push(realData);

            queueData.Transmission = null;
            queueData.SyncPoint = null;
            queueData.Protocol = null;
            //放回对象池
            this.realPool.Push(queueData);
        }


        /// <summary>
        /// 初始化发送对象池
        /// </summary>
         protected BasePool<RealDataToSyncPointEntity> realPool = new BasePool<RealDataToSyncPointEntity>(1000, 5000);
        /// <summary>
        /// 线程开关
        /// </summary>
         AutoResetEvent hand = new AutoResetEvent(false);

        /// <summary>
        /// A single disk writer shared by every tag's SendToDisk loop; the constructor also routes
        /// terminal registration to it.
        /// </summary>
        internal RealSendBytesToDisk realDesk = new RealSendBytesToDisk();

        /// <summary>
        /// Free list used by Pop and Push(object), guarded by locking the queue itself.
        /// </summary>
        protected Queue<RealDataToSyncPointEntity> poolQueue = new Queue<RealDataToSyncPointEntity>(3000);
        /// <summary>
        /// 解析对象
        /// </summary>
        protected ITranslation translation = null;
         /// <summary>
         /// 解析方法
         /// </summary>
        protected ITcpParse parse = null;

        /// <summary>
        /// 转发集合
        /// </summary>
        internal Queue<RealDataToSyncPointEntity> sendQueue = new Queue<RealDataToSyncPointEntity>(3000); 



        /// <summary>
        /// 转发方法缓冲区
        /// </summary>
        internal ConcurrentDictionary<int,RealSyncPointData> ParseTasks = new ConcurrentDictionary<int,RealSyncPointData>();
      
        #endregion 
        #region 队列发送任务

        private BasePool<RealtimeUpEntity> ruRealpool = new BasePool<RealtimeUpEntity>(20, 100);
        /// <summary>
        /// 与其它实时数据同步节点之间 队列发送线程
        /// </summary>
        /// <param name="o"></param>
        private void SendToDisk(object o)
        {
            // One loop per tag, started by TagBufferCreate, that drains the tag's queue with
            // CycleToDisk for the life of the process; exceptions are logged and the loop
            // continues.
            RealSyncPointData data = (RealSyncPointData)o;

            if (translation == null)
            {
                LogProvider.Create().Write(EventType.Error, string.Format("torsalin->torsalin.api 实时数据互转类型没有加载,没有找到对应的转换方法 " +
                    "RealDataTransmissionSendBuffer.SendToSyncPoint()"));
                return;
            }

            if (parse == null)
            {
                LogProvider.Create().Write(EventType.Error, string.Format("torsalin.api 实时数据互解析方法没有加载,RealDataTransmissionSendBuffer.SendToSyncPoint()"));
                return;
            }
            while (true)
            {
                try
                {
                    CycleToDisk(data.Queuedata);
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.SystemError, string.Format("方法RealDataTransmissionSendBuffer.CycleWorker(),{0}", ex));
                }
            }
        }

        private DateTime oldtime = DateTime.MinValue;

        private void CycleToDisk(Queue<RealDataToSyncPointEntity> queue)
        {

            List<RealDataToSyncPointEntity> toPool = new List<RealDataToSyncPointEntity>(500);

            List<RealDataToSyncPointEntity> sendToDiskEntities = new List<RealDataToSyncPointEntity>(200);

            List<RealDataToSyncPointEntity> sendToApiEntities = new List<RealDataToSyncPointEntity>(200);

            int countSum = 0;
            int apicountSum = 0;
            int diskcountSum = 0;

            int bufferSzie = 1024 * 120;

            // Dequeues until about 120 KB (122,880 bytes) of frame bytes are gathered or the queue
            // is empty. The size is checked before each dequeue, so a batch can pass the limit by
            // one frame: at 120,000 bytes a 3,000-byte frame is still taken, giving 123,000.
            while (countSum < bufferSzie && queue.Count>0) 
            {
                RealDataToSyncPointEntity entity=null;
                lock (queue)
                {
                    // Count is checked again under the lock, because the loop condition read it
                    // without the lock.
                    if (queue.Count > 0)
                    {
                        entity = queue.Dequeue();
                    }
                }

                toPool.Add(entity);

                // Entities without bytes, such as those from the Push overload that takes no byte
                // array, are only returned to the pool.
                if (entity.ToSendBytes != null)
                {
                    countSum += entity.ToSendBytes.Length;

                    // ApiSave points go to the disk list and are persisted; every other point type
                    // goes to the list that is sent directly.
                    if (entity.SyncPoint.SyncPointType == SyncPointType.ApiSave)
                    {
                        sendToDiskEntities.Add(entity);
                        apicountSum += entity.ToSendBytes.Length;
                    }
                    else
                    {
                        sendToApiEntities.Add(entity);
                        diskcountSum += entity.ToSendBytes.Length;
                    }
                }
            }
            //当取到的条数小于最低项
            if (toPool.Count ==0) { Thread.Sleep(5);return; }


            //发送到本地
            foreach (var ite in sendToDiskEntities)
            {
                // Each ApiSave frame is appended to its per-key file through RealSendBytesToDisk,
                // whose own loop sends it later.
                if (ite.ToSendBytes != null)
                {
                    realDesk.Write(ite.ToSendBytes, ite.SyncPoint);
                }
            }

            //发送到API
            foreach (var gp in sendToApiEntities.ToLookup(p=>p.SyncPoint.TagName))
            {
                // Frames are grouped by TagName. Each group's frames are joined in dequeue order
                // and sent in one call to the group's first sync point.
                var list = gp.ToList();
                int len = list.Sum(p => p.ToSendBytes.Length);
                byte[] bytes = GetSendBytes(len, list);
                // A group whose arrays are all empty produces a zero-length array and is not sent.
                if (bytes.Length > 0)
                {
                    SyncPointManager.Instance.Send(list[0].SyncPoint, bytes, false);
                    Interlocked.Add(ref this.sendCount, list.Count);
                }
            }

            // Every dequeued entity goes back to poolQueue, including persisted ones, because
            // Write copies the bytes into its own length-prefixed array.
            foreach (var item in toPool)
            {
                Statistical(item);
                Push(item);
            }
            
    
            toPool.Clear();
            sendToDiskEntities.Clear();
            sendToApiEntities.Clear(); 
        }
        protected byte[] GetSendBytes(int len, List<RealDataToSyncPointEntity> willSends)
        {
            // len must equal the total length of the non-null arrays. A smaller len makes
            // BlockCopy throw, and a larger one leaves trailing zero bytes.
            byte[] bytes = new byte[len];
            int offset = 0;
            foreach (RealDataToSyncPointEntity entity in willSends)
            {
                if (entity.ToSendBytes != null)
                {
                    Buffer.BlockCopy(entity.ToSendBytes, 0, bytes, offset, entity.ToSendBytes.Length);
                    offset += entity.ToSendBytes.Length;
                }
            }
            return bytes;
        }
        #endregion 
    }
    /// <summary>
    /// 转发线程信息类
    /// </summary>
    public class RealSyncPointData
    {
        /// <summary>
        /// 用户tocken
        /// </summary>
        private object userToKen;
        /// <summary>
        /// 私存储器的唯一标识
        /// </summary>
        private string tagName;
        /// <summary>
        /// 发送线程
        /// </summary>
        private TaskEx task;
        /// <summary>
        /// 发送同步点单元
        /// </summary>
        private SyncPoint syncPoint;

        /// <summary>
        /// 发送队列
        /// </summary>
        internal Queue<RealDataToSyncPointEntity> Queuedata = new Queue<RealDataToSyncPointEntity>(3000);

        /// <summary>
        /// 用户自定义参数
        /// </summary>
        public object UserToKen { get => userToKen; set => userToKen = value; }
        /// <summary>
        /// 私存储器的唯一标识
        /// </summary>
        public string TagName { get => tagName; set => tagName = value; }
        /// <summary>
        /// 发送线程
        /// </summary>
        public TaskEx Task { get => task; set => task = value; }
        /// <summary>
        /// 发送同步点单元
        /// </summary>
        public SyncPoint SyncPoint { get => syncPoint; set => syncPoint = value; }
    }
}
