/*
 * Holds two groups of code. The first logs raw terminal messages away from the caller's thread.
 * TerminalMessageRecord copies each message into a pooled buffer and picks one of five worker
 * queues by the 32-bit id at byte 7. Each worker dequeues a buffer, writes a hex log line through
 * WriteLog2 and returns the buffer to TerminalMessageRecordPool. The second group maps fixed-size
 * values onto the shared mapping: Factory hands out consecutive slots from
 * MemoryMappedFileOperater.Instance's view, and BaseDataType wrappers read or write a struct at
 * their slot on every access.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Linq;
using torsaLin.Logs;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Queue;
using System.Threading;
using System.Threading.Tasks;

namespace TorsaLin.Core
{
    public class TerminalMessageRecord
    {
        /// <summary>
        /// Shared through Create; the public constructor still lets callers make more instances,
        /// each with its own five workers.
        /// </summary>
        static TerminalMessageRecord _instance;
        private bool isworking;


        public static TerminalMessageRecord Create()
        {
            return _instance ?? (_instance = new TerminalMessageRecord());
        }

        internal long WriteRealCount = 0;
        /// <summary>
        /// Starts a month ahead so that the first worker pass replaces it with the current time.
        /// </summary>
        internal DateTime startTime = DateTime.Now.AddMonths(+1);
        internal ConcurrentDictionary<Int32, BuffRecordTask<BuffRecord>> taskDic = new ConcurrentDictionary<int, BuffRecordTask<BuffRecord>>(4, 4);
        protected WriteLog2 writeLog = new WriteLog2();

        internal TerminalMessageRecordPool pool = new TerminalMessageRecordPool();
        public TerminalMessageRecord()
        {
            IsWorking = true;
            // Keys 0 to 4 match dataid % taskDic.Count in Push, so the keys must stay contiguous
            // from 0 for that lookup to find a worker.
            Enumerable.Range(0, 5).ToList().ForEach(index =>
            {
                RecordBufferCreate(index);
            });
        }



        protected BuffRecordTask<BuffRecord> RecordBufferCreate(int index)
        {
            BuffRecordTask<BuffRecord> buffRecordTask = null;
            lock (taskDic)
            {
                buffRecordTask = new BuffRecordTask<BuffRecord>()
                {
                    TagName = index.ToString(),
                    Splict = index
                };
                buffRecordTask.Task = new TaskEx(CycleWrite, buffRecordTask, new System.Threading.CancellationTokenSource());
                // A worker starts only if its key was new; a repeated index leaves the existing
                // worker and queue in place, and the returned record is not used by any worker.
                if (taskDic.TryAdd(index, buffRecordTask))
                {
                    buffRecordTask.Task.Start();
                }
            }
            return buffRecordTask;
        }


        /// <summary>
        /// 有条件暂停
        /// </summary>
        public bool IsWorking
        {
            get
            {
                return isworking;
            }
            set
            {
                isworking = value;
            }
        }

        public void Push(byte[] message)
        {
            //直接入栈压入任务池
            var buff = pool.Pop();
            buff.Length = message.Length;
            // Throws if message is longer than the pooled buffer, whose size is TCReceiveBuffSize.
            Buffer.BlockCopy(message, 0, buff.Bytes, 0, message.Length);
            uint dataid = BitConverter.ToUInt32(buff.Bytes, 7);
            // A given id always goes to the same queue, so its messages are logged in arrival
            // order; e.g. with five workers, dataid 12 goes to queue 2.
            int cursplict = (int)(dataid % taskDic.Count);

            BuffRecordTask<BuffRecord> task = taskDic[cursplict];
            // Both Push and CycleWriteDetail lock the queue itself because it is a plain Queue
            // shared between threads.
            lock (task.Queuedata)
            {
                task.Queuedata.Enqueue(buff);
            }
        }

        private void CycleWrite(object o)
        {
            BuffRecordTask<BuffRecord> data = (BuffRecordTask<BuffRecord>)o;
            // Setting IsWorking to false stops every worker after its current pass, and nothing
            // here restarts them.
            while (IsWorking)
            {
                CycleWriteDetail(data.Queuedata);
            }
        }

        private void CycleWriteDetail(Queue<BuffRecord> queue)
        {
            if (startTime > DateTime.Now)
            {
                startTime = DateTime.Now;
            }
            try
            {
                BuffRecord curBuff = null;
                lock (queue)
                {
                    if (queue.Count > 0)
                    {
                        curBuff = queue.Dequeue();
                    }
                }
                // When the queue is empty, the worker waits 2 ms and polls again rather than
                // blocking.
                if (curBuff == null)
                {
                    Thread.Sleep(2);
                    return;
                }

                int point = 7;
                uint guid = BitConverter.ToUInt32(curBuff.Bytes, point);
                var buffSend204_10Client = string.Empty;
                int seqClient = 0;

                // Messages of at least 14 bytes have the AFN at byte 12 and the SEQ in the low
                // four bits of byte 13, e.g. byte 13 = 0x6A gives SEQ 10. Shorter messages log an
                // empty AFN and SEQ 0.
                if (curBuff.Length >= 14)
                {
                    point += 5;
                    buffSend204_10Client = curBuff.Bytes[point].ToString("X"); //AFN
                    point++;
                    seqClient = (byte)(curBuff.Bytes[point] & 0x0F); //SEQ
                }
                // The hex dump covers only Length bytes, not the whole pooled buffer.
                writeLog.Write(guid, "AFN:" + buffSend204_10Client + " SEQ:" + seqClient + " " + BitConverter.ToString(curBuff.Bytes, 0, curBuff.Length).Replace("-", string.Empty));
                // The buffer goes back to the pool only after its bytes have been formatted.
                pool.GaveBack(curBuff);
                Interlocked.Add(ref WriteRealCount, 1);
            }
            catch (Exception ex)
            {
                // Errors are logged, and the loop goes on with the next item.
                LogProvider.Create().Write(EventType.Error, ex);
            }
        }
    }


    public class TerminalMessageRecordPool
    {
        BaseQueue<BuffRecord> queue = new BaseQueue<BuffRecord>();
        public TerminalMessageRecordPool()
        {
            queue.MaxQueue = 50000;
            queue.OutOfMaxPrintDelInfo = false;
            // Preloads 1000 buffers so that early pushes need no new arrays.
            for (int i = 0; i < 1000; i++)
            {
                queue.Push(new BuffRecord() { Bytes = new byte[CoreConfig.Create().OptionConfig.TCReceiveBuffSize] });
            }
        }
        /// <summary>
        /// Only Length is cleared before reuse; the bytes are left as they were.
        /// </summary>
        public void GaveBack(BuffRecord obj)
        {
            obj.Length = 0;
            queue.Push(obj);
        }
        public BuffRecord Pop()
        {
            var res = queue.Pop();
            // An empty pool is not an error: a new buffer of the same size is made, and it joins
            // the pool once given back.
            if (res == null)
            {
                return new BuffRecord() { Bytes = new byte[CoreConfig.Create().OptionConfig.TCReceiveBuffSize] };
            }
            return res;
        }

    }

    public class BuffRecordTask<T>
    {
        /// <summary>
        ///     用户附加需要接收的数据
        /// </summary>
        public Object UserToKen { get; set; }

        /// <summary>
        ///     用于区分哪个任务任务的标识
        /// </summary>
        public string TagName { get; set; }

        /// <summary>
        /// 用于绑定任务线程体
        /// </summary>
        public TaskEx Task { get; set; }
        /// <summary>
        /// This is only the initial capacity; the queue grows past 3000 if its worker falls behind.
        /// </summary>
        internal Queue<T> Queuedata = new Queue<T>(3000);
        /// <summary>
        /// 对应列队下标名称
        /// </summary>
        public int Splict { get; set; }
    }
}


namespace TorsaLin.Core.TerminalSend.MappedFile
{
    /// <summary>
    /// 结果类，指示由结构体构成的个性化的数据类型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BaseDataType<T> where T : struct
    {
        protected T val;
        private MemoryMappedViewAccessor access;
        private long offset;
        public T Value
        {
            // Reads the struct from the view on every get, so a value written by another user of
            // the same mapping is seen.
            get
            {
                Access.Read(Offset, out val);
                return val; //直接返回
            }
            set
            {
                val = value;
                Access.Write(Offset, ref val);
            }
        }

        public BaseDataType(long offset, MemoryMappedViewAccessor access)
        {
            this.Access = access;
            this.Offset = offset;
        }

        protected MemoryMappedViewAccessor Access
        {
            get
            {
                return access;
            }
            set
            {
                access = value;
            }
        }

        public long Offset
        {
            get
            {
                return offset;
            }
            protected set
            {
                offset = value;
            }
        }
    }


    /// <summary>
    /// 单例工厂，需要对MemoryMappedViewAccessor进行自定义，来完成指定任务的多种数据的申请等动作
    /// </summary>
    public class Factory
    {

        MemoryMappedViewAccessor access;

        public static Factory Instance => instance;

        /// <summary>
        /// 偏移量，用于指定下一次可用的位置
        /// </summary>

        long offset = 0;

        private readonly object syncRoot = new object();

        /// <summary>
        /// Uses the memory-only named mapping, so the first use of Factory also creates or opens
        /// that mapping.
        /// </summary>
        protected Factory()
        {
            access = MemoryMappedFileOperater.Instance.AccessorView;
        }

        public long Offset
        {
            get
            {
                return offset;
            }
            protected set
            {
                offset = value;
            }
        }

        public MemoryMappedViewAccessor Access
        {
            get
            {
                return access;
            }
            // Replacing the view does not reset offset, so later slots carry on from the old
            // position.
            set
            {
                access = value;
            }
        }


        /// <summary>
        /// 创建个性化对象
        /// </summary>
        /// <param name="maxStringLen"></param>
        /// <returns></returns>
        public MString CreateMString(int maxStringLen = 512)
        {
            // Each Create method builds the wrapper at the current offset, checks for room, then
            // advances offset by the value's size, all under syncRoot so two callers never get the
            // same slot. For example, from offset 0, CreateMString(512) takes bytes 0 to 1543, and
            // CreateMInt then takes 1544 to 1547.
            lock (syncRoot)
            {
                var result = new MString(offset, access, maxStringLen);
                // If this throws, offset is left unchanged and the new wrapper is dropped.
                CheckOut(result.FileMaxLength);
                Interlocked.Add(ref offset, result.FileMaxLength);
                return result;
            }
        }

        public MInt CreateMInt()
        {
            lock (syncRoot)
            {
                var result = new MInt(offset, access);
                CheckOut(4);
                Interlocked.Add(ref offset, 4);
                return result;
            }
        }

        public MDouble CreateMDouble()
        {
            lock (syncRoot)
            {
                var result = new MDouble(offset, access);
                CheckOut(8);
                Interlocked.Add(ref offset, 8);
                return result;
            }
        }

        public MFloat CreateMFloat()
        {
            lock (syncRoot)
            {
                var result = new MFloat(offset, access);
                CheckOut(4);
                Interlocked.Add(ref offset, 4);
                return result;
            }
        }

        public MDateTime CreateMDateTime()
        {
            lock (syncRoot)
            {
                var result = new MDateTime(offset, access);
                CheckOut(8);
                Interlocked.Add(ref offset, 8);
                return result;
            }
        }
        public MLong CreateMLong()
        {
            lock (syncRoot)
            {
                var result = new MLong(offset, access);
                CheckOut(8);
                Interlocked.Add(ref offset, 8);
                return result;
            }
        }
        public MBool CreateMBool()
        {
            lock (syncRoot)
            {
                var result = new MBool(offset, access);
                CheckOut(1);
                Interlocked.Add(ref offset, 1);
                return result;
            }
        }

        protected void CheckOut(long len)
        {
            // A slot may end exactly at Capacity; one byte more throws.
            if (access.Capacity < offset + len)
            {
                throw new NotSupportedException("没有足够的空间完成创建对像工作,映射文件空间已经用完");
            }
        }

        /// <summary>
        /// Built by the static initializer, so Instance is never null.
        /// </summary>
        private static readonly Factory instance = new Factory();
    }

    /// <summary>
    /// 自定义的结果类
    /// </summary>
    public class MBool : BaseDataType<bool>
    {
        public MBool(long offset, MemoryMappedViewAccessor access)
            : base(offset, access)
        {
            this.Access = access;
            this.Offset = offset;
        }
    }
    /// <summary>
    /// 自定义的结果类
    /// </summary>
    public class MDateTime : BaseDataType<DateTime>
    {
        public MDateTime(long offset, MemoryMappedViewAccessor access)
            : base(offset, access)
        {
            this.Access = access;
            this.Offset = offset;
        }
    }

    /// <summary>
    /// 自定义的结果类
    /// </summary>
    public class MDouble : BaseDataType<double>
    {
        public MDouble(long offset, MemoryMappedViewAccessor access)
            : base(offset, access)
        {
            this.Access = access;
            this.Offset = offset;
        }
    }

    /// <summary>
    /// 自定义的结果类
    /// </summary>
    public class MFloat : BaseDataType<float>
    {
        public MFloat(long offset, MemoryMappedViewAccessor access)
            : base(offset, access)
        {
            this.Access = access;
            this.Offset = offset;
        }
    }

    /// <summary>
    /// 自定义的结果类
    /// </summary>
    public class MInt : BaseDataType<Int32>
    {
        public MInt(long offset, MemoryMappedViewAccessor access)
            : base(offset, access)
        {
            this.Access = access;
            this.Offset = offset;
        }
    }

    /// <summary>
    /// 自定义的结果类
    /// </summary>
    public class MLong : BaseDataType<Int64>
    {
        public MLong(long offset, MemoryMappedViewAccessor access)
            : base(offset, access)
        {
            this.Access = access;
            this.Offset = offset;
        }
    }
}
