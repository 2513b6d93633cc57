/*
 * Receives ForwardData items for one forwarding target, converts each one through a protocol
 * plugin into OTAForwardData, then encodes and sends those over the plugin's target connection.
 * Start creates both queues and launches two endless background loops. CycleOTAEntity drains
 * ForwardDataQueue into OTAForwardQueue, and CycleSendToTarget drains OTAForwardQueue to the
 * socket. Each loop handles one item per pass, but whenever its input queue holds more than 1000
 * items it first takes a batch of up to 9999. The batch is processed in parallel with PLINQ and
 * emitted in dequeue order. ProtocolPluginVer must be set before TargetDBType, because that setter
 * picks the plugin that Start relies on.
 */
using torsaLin.Logs;
using TorsaLin.Forward.Connection;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Queue;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TorsaLin.Forward.Core
{
    /// <summary>
    ///  转发的目标 数据库/文件 进行一次 节点收发所需要的信息 
    /// </summary>
    public class ForwardProcess : IForwardTarget
    {

        /// <summary>
        /// 转发目标名称描述
        /// </summary>
        private string _TargetName;

        /// <summary>
        /// 转发目标名称
        /// </summary>
        public string TargetName
        {
            get
            {
                return _TargetName;

            }
            set
            {
                // Both counter names carry the current target name as a prefix. The old prefix is
                // cut off by its length and the new one is put in front. Example: going from "db1"
                // to "db2", Substring(3) removes "db1" and then "db2" is prepended. Setting null
                // leaves the bare counter names, and because _TargetName is then null, the next
                // change strips nothing.
                if (value != _TargetName)
                {
                    //如果值不匹配则变更 同时变更 perfmon 名称
                    if (_TargetName != null)
                    {
                        PerfmonInfoForwardData.Name = PerfmonInfoForwardData.Name.Substring(_TargetName.Length);

                        PerfmonInfoOTAForwardData.Name = PerfmonInfoOTAForwardData.Name.Substring(_TargetName.Length);
                    }
                    _TargetName = value;
                    string valbkp = string.IsNullOrEmpty(value)?string.Empty:value;

                    PerfmonInfoForwardData.Name = valbkp + PerfmonInfoForwardData.Name;

                    PerfmonInfoOTAForwardData.Name = valbkp + PerfmonInfoOTAForwardData.Name;

                }
            }
        }

        /// <summary>
        /// 协议插件版本  ,若=-1 表示当前为最新版本 
        /// </summary>
        private double _ProtocolPluginVer;

        /// <summary>
        /// 协议插件版本 
        /// </summary>
        public double ProtocolPluginVer
        {
            get
            {
                return _ProtocolPluginVer;

            }
            set
            {
                // The TargetDBType setter reads this value when it chooses the plugin, so it has
                // to be set first. Changing it afterwards does not replace the plugin already held
                // in Parses.
                _ProtocolPluginVer = value;

            }
        }



        /// <summary>
        /// 转发队列实体队列,每次传过来的 数据
        /// </summary>
        public ConcurrentQueue<ForwardData> ForwardDataQueue
        {
            get
            {
                return forwardDataQueue;
            }
            protected set
            {
                forwardDataQueue = value;
            }

        }

        /// <summary>
        /// 缓存 经过ota解析后的数据
        /// </summary>
        private ConcurrentQueue<OTAForwardData> _OTAForwardQueue;

        /// <summary>
        /// 缓存 经过ota解析后的数据
        /// </summary>
        public ConcurrentQueue<OTAForwardData> OTAForwardQueue
        {
            get { return _OTAForwardQueue; }
            protected set { _OTAForwardQueue = value; }
        }

        /// <summary>
        /// 启动转发目标线程等候
        /// </summary>
        /// <param name="targetDbType">对应数据库类型</param>
        /// <param name="ep">目标地址 远程终结点 Ip 端口信息</param>
        public void Start(int targetDbType, System.Net.IPEndPoint ep)
        {
            // The factory runs only while forwardDataQueue is null. A second Start on an already
            // started object therefore returns at once, without reconnecting or starting more
            // loops.
            LazyInitializer.EnsureInitialized<ConcurrentQueue<ForwardData>>(ref forwardDataQueue, () =>
            {
                //设置转发目标的队列
                ForwardDataQueue = new ConcurrentQueue<ForwardData>();
                this.OTAForwardQueue = new ConcurrentQueue<OTAForwardData>();

                // Assigning TargetDBType creates Parses, which the following lines dereference, so
                // it must come before Init. The setter only acts on a changed value, so passing
                // the type already held keeps the existing Parses.
                this.TargetDBType = targetDbType;
                Parses.TargetNodeSend.Init(ep);

                Parses.TargetNodeSend.TargetConn.ClientConn();//连接目标    这个东西会抛出连接异常
                ITargetConnection itarget = Parses.TargetNodeSend.TargetConn;

                // The connection is registered under the endpoint's IP-and-port text. TryAdd
                // leaves any entry already stored under that key in place.
                TargetManager.Instance.ConnectionDictionary.TryAdd(ep.ToString(), itarget);
                // Both loops start only after the queues and the connection exist, because their
                // first pass already uses Parses and both queues.
                Task.Factory.StartNew(CycleOTAEntity); //解析OTAData实体到数据库实体
                Task.Factory.StartNew(CycleSendToTarget);//发送数据实体
                return ForwardDataQueue;
            });
        }

        private Dictionary<string, object> _Parameter = null;

        /// <summary>
        /// If a plugin is already loaded, the dictionary is pushed straight to its sender. If not,
        /// the TargetDBType setter copies it over when it creates the plugin, so either order of
        /// assignment works.
        /// </summary>
        public Dictionary<string, object> Parameter
        {
            get => _Parameter;
            set
            {
                _Parameter = value;
                if (Parses != null)
                {
                    Parses.TargetNodeSend.Parameter = _Parameter;//参数同步到插件
                }
            }
        }

        /// <summary>
        /// 循环进行队列处理  单线程执行
        /// </summary>
        protected virtual void CycleOTAEntity()
        {
            // Runs on the task started by Start and has no exit condition.
            while (true)
            {
                ConvertToOTAEntity();
            }

        }

        /// <summary>
        /// 缓存的实体队列
        /// </summary>
        private ConcurrentQueue<ForwardData> forwardDataQueue = null;
   
        /// <summary>
        /// 批量解析数据 
        /// </summary>
        private BaseQueue<ParallelSortEntity<ForwardData, List<OTAForwardData>>> batchEntityConvertQueue = new BaseQueue<ParallelSortEntity<ForwardData, List<OTAForwardData>>>() { MaxQueue = 50000 };

        /// <summary>
        /// 进数据库解析 - 发布数据为OTA数据
        /// </summary>
        protected void ConvertToOTAEntity()
        {
            //如果原始队列数据量过大,则批量进行处理
            if (ForwardDataQueue.Count > 1000)
            {
                // Above 1000 waiting items, a whole batch is converted first. The single-item path
                // below still runs afterwards, so one pass can take up to 10000 items.
                BatchTargetEntityConvert();
            }
            ForwardData entity;
            // When nothing can be dequeued, the loop pauses 50 ms instead of spinning.
            if (ForwardDataQueue.TryDequeue(out entity))//转发数据进数据库解析
            {
                
                // One ForwardData can yield several OTAForwardData items. Each is queued
                // separately and counted once.
                var list = Parses.TargetEntityConvert(entity);//经过插件 获取到 ota内容
                foreach (var item in list)
                {
                    OTAForwardQueue.Enqueue(item);
                    PerfmonInfoOTAForwardData.AddValue(1);
                }
            }
            else
            {
                //没有解析的类,则直接下一个
                Thread.Sleep(50);
            }

        }

        /// <summary>
        /// 批量进行编码的实体
        /// </summary>
        protected class ParallelSortEntity<T> {
            /// <summary>
            /// Pooled holder for BatchSendToTarget. SortNumber is the position in the batch,
            /// UserEntity is the item to encode and Data receives its encoded bytes.
            /// </summary>
            public int SortNumber { get; set; }
            public byte[] Data { get; set; }
            public T UserEntity { get; set; }
        }
        /// <summary>
        /// 批量进行编码的实体
        /// </summary>
        protected class ParallelSortEntity<T,T1>
        {
            /// <summary>
            /// Pooled holder for BatchTargetEntityConvert. UserEntity is the input and
            /// ContentEntity is the list the plugin converts it into.
            /// </summary>
            public int SortNumber { get; set; }
            public T1 ContentEntity { get; set; }
            public T UserEntity { get; set; }


        }
        /// <summary>
        /// 批量转换
        /// </summary>
        public void BatchTargetEntityConvert()
        {

            // Dequeues up to 9999 items into pooled holders and converts them in parallel. It then
            // enqueues the results by walking lst in its original order, so the OTA output keeps
            // input order even though conversion order is arbitrary.
            List<ParallelSortEntity<ForwardData, List<OTAForwardData>>> lst = new List<ParallelSortEntity<ForwardData, List<OTAForwardData>>>();
            var flag = false;
            //构造一批序列化实体
            for (int i = 0; i < 9999; i++)
            {
                ForwardData entity;
                if (ForwardDataQueue.TryDequeue(out entity))
                {
                    if (entity != null)
                    {
                        // The pool is capped at 50000 holders. Pop yields null when the pool is
                        // empty, and a new holder is created instead.
                        var item= batchEntityConvertQueue.Pop();
                        if (item == null)
                        {
                            item = new ParallelSortEntity<ForwardData, List<OTAForwardData>>();
                        }
                        // This reset matters: if the plugin returns null for this item, a reused
                        // holder would otherwise emit its previous batch's results again.
                        item.ContentEntity = null;
                        // SortNumber is the loop index. Null entries are skipped but still use up
                        // an index, so the numbers can have gaps.
                        item.SortNumber = i;
                        item.UserEntity = entity;
                        lst.Add(item);
                    }
                }
                else
                {
                    // The queue ran dry before 9999 items were taken. Example: with 1500 waiting
                    // items, all 1500 are taken and the 1501st TryDequeue fails. The flag then
                    // makes the method pause 5 ms at the end.
                    flag = true;
                    break;
                }
            }
            //批量解析
          lst.AsParallel().ForAll(o => {
                // The plugin's TargetEntityConvert is called from several threads at once here, so
                // it has to tolerate concurrent calls.
                var n = Parses.TargetEntityConvert(o.UserEntity);
                if (n != null)
                {
                    o.ContentEntity = n;
                }
            });
            //写入到批量队列
            foreach (var param in lst)
            {
               var item= param;
                if (item.ContentEntity != null)
                {
                    foreach (var data in item.ContentEntity)
                    {
                        OTAForwardQueue.Enqueue(data);
                        PerfmonInfoOTAForwardData.AddValue(1);
                    }
                }
                // Every holder goes back to the pool, including those whose conversion returned
                // null. Until a holder is reused, it still references its last items.
                batchEntityConvertQueue.Push(item);
            }
            if (flag)
            {
                Thread.Sleep(5);
            }
        }


        /// <summary>
        /// 循环进行数据转发到目标
        /// </summary>
        public void CycleSendToTarget()
        {
            // Like CycleOTAEntity, this is an endless loop on its own task, with
            // SingleSendToTarget doing all the work on each pass.
            while (true)
            {
                //发送数据库实体
                SingleSendToTarget();
            }

        }

        /// <summary>
        /// 用于缓存批量的数据
        /// </summary>
        private BaseQueue<ParallelSortEntity<OTAForwardData>> batchParallelQueue = new BaseQueue<ParallelSortEntity<OTAForwardData>>() { MaxQueue = 50000 };

        /// <summary>
        /// 批量编码并发送到目标
        /// </summary>
        public void BatchSendToTarget()
        {

            // Takes up to 9999 OTA items and encodes each with GetBytes in parallel. It then
            // concatenates the bytes into one buffer in dequeue order and writes that buffer with
            // a single Send.
            List<ParallelSortEntity<OTAForwardData>> lst = new List<ParallelSortEntity<OTAForwardData>>();
            var flag = false;
            //构造一批序列化实体
            for (int i = 0; i < 9999; i++)
            {
                OTAForwardData entity;
                if (OTAForwardQueue.TryDequeue(out entity))
                {
                    if (entity != null)
                    {
                        var item = batchParallelQueue.Pop();
                        if (item == null)
                        {
                            item = new ParallelSortEntity<OTAForwardData>();
                        }
                        item.Data= null;
                        item.SortNumber = i;
                        item.UserEntity = entity;
                        lst.Add(item);
                    }
                }
                else
                {
                    flag = true;
                    break;
                }
            }
            //批量编码
            lst.AsParallel().ForAll(o => {
                // GetBytes runs concurrently for all items of one batch.
                var n = Parses.TargetNodeSend.GetBytes(o.UserEntity.BaseForwardProtocol);
                o.Data = n;
            });
            //批量编码之后,直接发送字节数据
            var totalLength = lst.Sum(p => p.Data.Length);
            // Example: encoded lengths of 10, 20 and 5 bytes give a 35-byte buffer, with the items
            // copied at offsets 0, 10 and 30.
            byte[] buf = new byte[totalLength];
            int offset = 0;
            foreach (var item in lst)
            {
                Buffer.BlockCopy(item.Data, 0, buf, offset, item.Data.Length);
                offset += item.Data.Length;
                // The holder can return to the pool here because its bytes have already been
                // copied into buf.
                batchParallelQueue.Push(item);
            }
            // The batch has already left the queue. If there is no socket, or it is not connected,
            // buf is not sent and the items are not put back.
            if (Parses.TargetNodeSend != null&& Parses.TargetNodeSend.TargetConn.Socket!=null)//需要转发到目标
            {
                try
                {
                    if (Parses.TargetNodeSend.TargetConn.Socket.Connected)//连接断开则不进行发送
                    {
                        Parses.TargetNodeSend.TargetConn.Send(buf);//送送异常,则认定为目标已经连接断开,需要重连
                    }
                }
                catch (NullReferenceException ex)
                {
                    // Only NullReferenceException is caught and logged here. Any other exception
                    // from Send leaves the method.
                    LogProvider.Create().Write(EventType.Error, string.Format("向目标{0},第三方转发数据时出现异常:{1},连接可能已经断开", Parses.TargetNodeSend.TargetEp, ex));//日志
                }
            }
            if (flag)
            {
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// 发送数据库实体 - 用于发送数据
        /// </summary>
        public void SingleSendToTarget()
        {

            //如果原始队列数据量过大,则批量进行处理
            if (OTAForwardQueue.Count > 1000)
            {
                // Above 1000 queued OTA items, a full batch is sent first. One more item then
                // still goes through the single path below.
                BatchSendToTarget();
            }

            OTAForwardData entity;
            if (OTAForwardQueue.TryDequeue(out entity))//转发数据发送到目标
            {
                if (Parses.TargetNodeSend != null && Parses.TargetNodeSend.TargetConn.Socket != null)//需要转发到目标 
                {
                    try
                    {

                        if (Parses.TargetNodeSend.TargetConn.Socket.Connected)//连接断开则不进行发送
                        {
                            // A single entity is handed to the plugin's sender here. The batch
                            // path instead encodes with GetBytes and calls the connection's Send
                            // itself.
                            Parses.TargetNodeSend.SendOtaData(entity);//送送异常,则认定为目标已经连接断开,需要重连
                        }
                    }
                    catch (NullReferenceException ex)
                    {
                        LogProvider.Create().Write(EventType.Error, string.Format("向目标{0},第三方转发数据时出现异常:{1},连接可能已经断开",
                            Parses.TargetNodeSend.TargetEp, ex.ToString()));
                    }
                }
            }
            else
            {
                // When the queue is empty, the loop waits 5 ms before polling again.
                Thread.Sleep(5);
            }
        }
        /// <summary>
        /// 解析插件
        /// </summary>
        private IForwardProtocolPlugin _Parses = null;

        /// <summary>
        /// 解析插件
        /// </summary>
        public IForwardProtocolPlugin Parses
        {
            get { return _Parses; }
            set { _Parses = value; }
        }

        /// <summary>
        /// 目标数据库类型
        /// </summary>
        private int targetDBType;

        /// <summary>
        /// 目标数据库类型
        /// </summary>
        public int TargetDBType
        {
            get
            {
                return targetDBType;
            }
            set
            {
                if (value != targetDBType)
                {
                    targetDBType = value;
                    // With version -1, GetProtocolPlugin picks the highest registered version; any
                    // other value needs an exact match. When nothing matches it returns null, so
                    // the type and version must be registered.
                    var targetPlugin = ForwardProtocolPlugins.PluginsInstance.GetProtocolPlugin(targetDBType, _ProtocolPluginVer);//&指定获取指定版本的插件
                    // 复制一份接口给代理
                    Parses = (IForwardProtocolPlugin)Activator.CreateInstance(targetPlugin.GetType());
                    Parses.TargetNodeSend.Parameter = _Parameter;//重复参数复制
                }
            }
        }

        /// <summary>
        /// Counts the ForwardData items queued to this target. InAccessProcess increments it for
        /// every item it enqueues.
        /// </summary>
        internal PerfmonInfo PerfmonInfoForwardData = new PerfmonInfo(5) { Name = "内部转发对像ForwardData" };

        /// <summary>
        /// Counts the OTAForwardData items produced by conversion, once per item, in both the
        /// single and the batch path.
        /// </summary>
        internal PerfmonInfo PerfmonInfoOTAForwardData = new PerfmonInfo(5) { Name = "第三方对像实体OTAForwardData" };
    }

   
}
