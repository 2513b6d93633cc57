/*
 * Splits a byte stream that arrives in chunks of any size into framed packets, then hands each
 * frame to handlers the caller supplies. Chunks pushed through Receive wait in a queue. One
 * background loop (ProcessBytes) scans them byte by byte for the head and foot markers and queues
 * each completed frame. A second loop (ParsePortocolItem) takes frames off that queue, checks
 * their markers and length, and calls the logging, parsing and received handlers. Both loops run
 * while IsRuning is set: StartParseProtocol sets it, and StopParseProtocol clears it and then
 * drains both queues on the calling thread. The buffer, the head flag and the match indexes all
 * persist between chunks, so one frame may span several Receive calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TorsaLin.Forward;
using torsaLin.Logs;
namespace TorsaLin.Forward.Connection
{
    /// <summary>
    /// 用于接收连接数据的解析工具
    /// </summary>
    public class TCPReceiver : IDisposable
    {
        
       
        #region   属性处理
        /// <summary>
        /// Size cap for the frame buffer that is being assembled, 10 MiB by default.
        /// StartParseProtocol overwrites it with its own argument.
        /// </summary>
        int _maxProtocolBinary = 1024*1024*10;

        public TCPReceiver()
        {
        }

        /// <summary>
        /// 指定包头与包尾创建接收器
        /// </summary>
        /// <param name="protocolhead">包头</param>
        /// <param name="protocolfoot">包尾</param>
        public TCPReceiver(byte[] protocolhead, byte[] protocolfoot = null)
        {
            // Both setters ignore null, so leaving out the foot keeps the default 0x7E foot rather
            // than turning foot matching off.
            PackageHead = protocolhead;
            PackageFoot = protocolfoot;
        }

        /// <summary>
        /// 最大协议头
        /// </summary>
        public int MaxProtocolBinary
        {
            get {  return _maxProtocolBinary; }
            set {  _maxProtocolBinary = value; }
        }


        /// <summary>
        /// 是否正在运行中
        /// </summary>
        internal bool IsRuning=false;
        /// <summary>
        /// 解析协议任务
        /// </summary>
        Task _task=null;
        /// <summary>
        /// 解析协议的任务
        /// </summary>
        public Task PraseProtocolTask { get { return _task; } }


        /// <summary>
        /// 已经处理的完整的协议
        /// </summary>
        public Action<BaseForwardProtocol, ITargetConnection> ProtocolReceivedHandler { get; set; }
        /// <summary>
        /// 发送目标数据的连接信息
        /// 此属性在接收到数据时,自动赋值
        /// </summary>
        public ITargetConnection TargetConnection { get; set; }

        /// <summary>
        /// 接收到的数据队列
        /// 以每次接收到的数据为单位
        /// </summary>
        ConcurrentQueue<byte[]> receiveByteArrayQueue = new ConcurrentQueue<byte[]>();
        /// <summary>
        /// Exposes the same queue instance that Receive fills and ProcessBytes drains.
        /// </summary>
        public ConcurrentQueue<byte[]> ReceiveByteArrayQueue { get { return receiveByteArrayQueue; } }
        #endregion

        public void Receive(byte[] buff)
        {
            // Locks on the queue object, the same lock ProcessBytes takes around its dequeue, so
            // an enqueue here never overlaps that dequeue.
            lock (receiveByteArrayQueue)
            {
                receiveByteArrayQueue.Enqueue(buff);
            }
        }
        #region  解析包基础过程

        /// <summary>
        /// 取消运行任务
        /// </summary>
        CancellationTokenSource tasksource = null;
        /// <summary>
        /// 启动协议解析线程
        /// </summary>
        /// <param name="_maxProtocolBinary"></param>
        public bool StartParseProtocol(int _maxProtocolBinary=1024*1024*10)
        {
            // Only the splitting task is tracked. A new pair of tasks starts when that task has
            // never run or has ended in any way; otherwise the call is refused and returns false.
            if (_task == null || _task.IsCanceled || _task.IsCompleted || _task.IsFaulted)
            {
                IsRuning = true;
                // The parameter has the same name as the field, so this. is what stores the new
                // cap, replacing any value set through MaxProtocolBinary.
                this._maxProtocolBinary = _maxProtocolBinary;
                tasksource = new CancellationTokenSource();
                CancellationToken token = tasksource.Token;
                // Both tasks share one token. Cancelling it only stops a task that has not started
                // yet; loops already running stop when IsRuning turns false.
                _task = new Task(SplictProtocol,token);
                _task.Start();
                //启动解析协议线程
                Task parseTask = new Task(ParsePortocol, token);
                parseTask.Start();
                return true;
            }
            else
            {
                LogProvider.Create().Write(EventType.DEBUG, String.Format("数据同步节点接收器当前正经进行开始解析指令,请不要重复调用"));
                return false;
            }
            
        }
        /// <summary>
        /// 关闭协议解析线程
        /// </summary>
        public void StopParseProtocol()
        {
            // Clearing the flag first lets both background loops exit after their current pass.
            // The drain loops below then finish queued work on this thread, so handlers can still
            // run during this call.
            IsRuning = false;
            if (tasksource != null)
            {
                tasksource.Cancel();
            }
            //当前关闭此对像时,马上对已经在队列中的数据进行处理
            while (receiveByteArrayQueue.Count>0)
            {
                ProcessBytes(true);
            }
            // Frames split out by the drain above are parsed here, so complete frames already
            // received still reach the handlers.
            while (ProtocolEntityQueue.Count>0)
            {
                ParsePortocolItem(true);
            }
        }
        #endregion

        #region   解析过程中用到的属性信息

        /// <summary>
        /// Head and foot both default to the single byte 0x7E, so one byte value both opens and
        /// closes a frame; ProcessBytes tells the two apart by whether a head is already open.
        /// </summary>
        byte[] packageHead = new byte[] { 0x7E };



        /// <summary>
        /// 包头信息 如果在数据指令中包含了此包头信息,才可以使用解析功能,才会触发DealWithProtocol
        /// </summary>
        public byte[] PackageHead
        {
            get { return packageHead; }
            set { if (value != null) { packageHead = value; } }
        }

        byte[] packageFoot = new byte[] { 0x7E };


        /// <summary>
        /// 包尾信息
        /// </summary>
        public byte[] PackageFoot
        {
            get { return packageFoot; }
            set { if (value != null) { packageFoot = value; } }
        }

        /// <summary>
        /// Bytes of the frame being assembled, kept across calls and guarded by lock(bytes). Once a
        /// head has been seen, the buffer starts with that head.
        /// </summary>
        List<byte> bytes = new List<byte>();
        /// <summary>
        /// 已经截取到的协议
        /// </summary>
        internal ConcurrentQueue<byte[]> ProtocolEntityQueue = new ConcurrentQueue<byte[]>();

        /// <summary>
        /// Matcher state kept between chunks: whether a head is open, and how many head or foot
        /// bytes have matched so far.
        /// </summary>
        bool FindPackageHead = false;
        int findHeadindex = 0;
        int findFootIndex = 0;
        #endregion








        #region  解析协议包

        /// <summary>
        /// 启动接收协议线程
        /// </summary>
        protected void SplictProtocol()
        {
            // Returns at once if there is no live token, for example when StopParseProtocol
            // cancelled before this task began.
            if (tasksource == null || tasksource.IsCancellationRequested)
            {
                return;
            }
            while (IsRuning)
            {
                ProcessBytes(true);
            }
        }


        /// <summary>
        /// 处理未知的二进制流.
        /// </summary>
        /// <param name="canSleep">没有数据时是否休眠</param>
        public bool ProcessBytes(bool canSleep=true)
        {
            byte[] buff = null;
            lock (receiveByteArrayQueue)
            {
                // Takes at most one chunk per call. On an empty queue buff stays null, and the
                // method sleeps (if allowed) and returns false.
                receiveByteArrayQueue.TryDequeue(out buff);
            }
            try
            {
                if (buff != null)
                {
                    //处理接收到的每一个字节,直到找到前包头
                    lock (bytes)
                    {
                        for (int i = 0; i < buff.Length; i++)
                        {
                            byte b = buff[i];
                            //首先解决缓存区大小已经达到最大值,如果继续添加数据的问题,清空缓存区
                            if (_maxProtocolBinary <= bytes.Count)
                            {
                                // When the buffer reaches the cap, everything collected so far is
                                // dropped and assembly restarts from this byte, so a frame longer
                                // than the cap is never delivered whole.
                                bytes.Clear();
                            }
                            // Every byte is buffered before the marker tests, so each queued frame
                            // contains its own head and foot bytes.
                            bytes.Add(b);
                            //接收到的数据-开始处理协议头
                            if (packageHead.Length > 0 && b == packageHead[findHeadindex] && !FindPackageHead)
                            {
                                //如果找到包头
                                if (findHeadindex == packageHead.Length - 1)
                                {
                                    findHeadindex = 0;
                                    if (!FindPackageHead)
                                    {
                                        FindPackageHead = true;
                                    }
                                    //取出包头之前数据.并不含包头的数据
                                    byte[] protocol = bytes.Take(bytes.Count - packageHead.Length).ToArray();
                                    // Bytes that came before this head belong to no frame. They
                                    // are queued only if longer than the head, and
                                    // ParsePortocolItem drops them unless they begin with the head
                                    // and end with the foot.
                                    if (protocol.Length > packageHead.Length)
                                    {
                                        lock (ProtocolEntityQueue)
                                        {
                                            ProtocolEntityQueue.Enqueue(protocol);
                                        }
                                    }
                                    //去除不需要的数据
                                    bytes.Clear();
                                    // The buffer restarts holding only the head, and continue
                                    // skips the foot test for this byte, so the default 0x7E that
                                    // opens a frame is not also taken as its foot. Example: 7E 01
                                    // 02 03 7E opens on the first byte and closes on the last,
                                    // queuing all five bytes.
                                    bytes.AddRange(this.packageHead);
                                    continue;
                                }
                                else
                                {
                                    findHeadindex++;
                                }
                            }
                            else
                            {
                                // A byte that breaks a partial head match resets the head index to
                                // 0, and so does any byte while a head is open. The breaking byte
                                // is not retested as the first head byte.
                                findHeadindex = 0;
                                // With an empty head, every byte counts as inside a frame, so
                                // frames are cut by the foot alone.
                                if (!FindPackageHead && packageHead.Length == 0)
                                {
                                    FindPackageHead = true;
                                }
                            }

                            //如果当前接收到的数据已经找到了头,并且包尾大于0,开始处理协议尾部数据
                            if (packageFoot != null && packageFoot.Length > 0 && FindPackageHead)
                            {
                                //找到了尾部数据了...
                                if (b == packageFoot[findFootIndex])
                                {
                                    // Foot matching only runs while a head is open. With an empty
                                    // foot, frames are cut only when the next head arrives,
                                    // through the pre-head branch above.
                                    if (findFootIndex == packageFoot.Length - 1)
                                    {
                                        // The whole buffer becomes the frame, head included.
                                        // Clearing FindPackageHead afterwards lets the next head
                                        // start a new frame.
                                        byte[] protocol = bytes.ToArray();
                                        if (protocol.Length >= packageFoot.Length)
                                        {
                                            lock (ProtocolEntityQueue)
                                            {
                                                ProtocolEntityQueue.Enqueue(protocol);
                                            }
                                            //去除前面已经取出的数据
                                            bytes.Clear();
                                        }
                                        FindPackageHead = false;
                                    }
                                    else
                                    {
                                        findFootIndex++;
                                    }
                                }
                                else
                                {
                                    findFootIndex = 0;
                                }


                            }


                        }
                    }
                }
                else
                {
                    //没数据就进入休眠状态
                    if (canSleep)
                    {
                        // The 5 ms pause keeps the splitting loop from spinning on an empty queue.
                        // Drain callers also pass true, but they only call while items remain.
                        Thread.Sleep(5);
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception stops both loops, and Dispose then drains what is still queued on
                // this thread. The partly built frame stays in the buffer.
                this.IsRuning = false;
                LogProvider.Create().Write(EventType.DEBUG, String.Format("处理协议线程出现问题,未处理数据量{0},稍后将自动处理完末处理数据,出错原因:{1}",receiveByteArrayQueue.Count+ProtocolEntityQueue.Count, ex));
                Dispose();
            }
            

            return true;

        }
        #endregion
        /// <summary>
        /// 处理解析出来的协议
        /// </summary>
        protected void ParsePortocol()
        {
            while (IsRuning)
            {
                ParsePortocolItem(true);
            }
        }

      
        public bool ParsePortocolItem(bool canSleep = true)
        {
            try
            {
                byte[] protocol = null;
                if (ProtocolEntityQueue.Count>0)
                {
                    ProtocolEntityQueue.TryDequeue(out protocol);
                }
                // With no frame, the method sleeps 100 ms when allowed and returns false, so
                // callers can tell idle from work.
                if (protocol == null)
                {
                    //没数据就进入休眠状态
                    if (canSleep)
                    {
                        Thread.Sleep(100);
                    }
                    return false;
                }
            
                var protFrame = protocol;
                // A frame is dropped (still returning true) unless it is longer than 4 bytes and
                // longer than each marker, and also begins with the head and ends with the foot.
                // With the default markers, 7E 01 02 7E is only 4 bytes and is dropped.
                if (protFrame.Length > this.packageFoot.Length && protFrame.Length > this.packageHead.Length)
                {
                    //头尾处理
                    if (protFrame.Length <= 4 || !protFrame.Take(this.packageHead.Length).SequenceEqual(this.packageHead) || !protFrame.Skip(protFrame.Length - this.packageFoot.Length).SequenceEqual(this.packageFoot))
                    {
                        return true;
                    }
                    //记录日志信息
                    if (RecordLogHandler != null)
                    {
                        // The log handler sees every frame that passed the checks, even when no
                        // parse handler is set.
                        RecordLogHandler(protFrame, this.TargetConnection);
                    }
                    // Parsing happens only when both handlers are set. The parsed object goes to
                    // ProtocolReceivedHandler along with TargetConnection, which is null if
                    // nothing assigned it.
                    if (ParsePackegHandler != null && ProtocolReceivedHandler != null)
                    {
                        //解析包
                        var package = ParsePackegHandler(protFrame, this.TargetConnection);
                        ProtocolReceivedHandler(package, this.TargetConnection);
                    }

                }
            }
            catch (Exception ex)
            {
                // Handler exceptions are logged and swallowed so the parse loop keeps going; the
                // frame that caused them is lost.
                LogProvider.Create().Write(EventType.DEBUG, String.Format("解析协议异常:{0}", ex));
            }
            return true;
        }
        /// <summary>
        /// 解析包时用到的,转化字节为包的操作.
        /// </summary>
        public Func<byte[], ITargetConnection, BaseForwardProtocol> ParsePackegHandler { get; set; }

        /// <summary>
        /// 记录数据日志
        /// </summary>
        public Action<byte[], ITargetConnection> RecordLogHandler { get; set; }


        /// <summary>
        /// Disposes only when passed true; false does nothing.
        /// </summary>
        public void Dispose(bool can)
        {
            if (can)
            {
                Dispose();
            }
        }
        public void Dispose()
        {
            // Disposing only stops parsing and drains the queues, so StartParseProtocol can start
            // the same instance again.
            StopParseProtocol();
        }
    }
    
}
