/*
 * Splits a raw byte stream into delimited frames and passes each frame to a parser chosen by its
 * type code. Receive queues incoming buffers. StartParseProtocol runs two loops while IsRuning is
 * true: one calls ProcessBytes to cut buffers into frames on ProtocolEntityQueue, and the other
 * calls ParsePortocolItem to check each frame, look up an ITcpParse and call
 * ProtocolReceivedHandler. The raw queue, the frame queue and the byte accumulator are shared
 * between threads and locked on themselves. TaskReceiverProtocolResolve calls the same internal
 * methods with sleeping turned off.
 */
using torsaLin.Logs;
using TorsaLin.API.Protocols;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TorsaLin.API.Protocols.Entitys;

namespace TorsaLin.SyncStatus
{
    /// <summary>
    /// 同步节点数据接收器
    /// </summary>
    /// <remarks>
    /// 拆分并解析接收到的协议数据
    /// </remarks> 
    /// 
    public class SyncReceiver : IDisposable
    {

        /// <summary>
        /// 协议处理过程中执行的事件
        /// </summary>
        private Action<BaseTcpProtocolEntity, SyncPoint> _ProtocolReceivedHandler;

        /// <summary>
        /// 旗下的同步站点
        /// </summary>
        private SyncPoint _SyncPoint;

        /// <summary>
        /// 包的最大字节数限制
        /// </summary>
        int maxProtocolBinary = 10485760;
       
       
        /// <summary>
        /// Shared run flag. Both worker loops run while it is true, and ProcessBytes clears it when
        /// an exception occurs.
        /// </summary>
        internal bool IsRuning = false;

        /// <summary>
        /// Holds only the splitting task. StartParseProtocol checks this task to decide whether a
        /// new start is allowed.
        /// </summary>
        Task task = null;


        #region 操作队列

        /// <summary>
        /// 原生缓冲等待拆分队列
        /// </summary>
        Queue<Byte[]> receiveByteArrayQueue = new Queue<Byte[]>(500);


        /// <summary>
        /// 取消信号
        /// </summary>
        /// <remarks></remarks>
        CancellationTokenSource tasksource = null;

        /// <summary>
        /// 包头的对象池
        /// </summary>
        private byte[] packageHead = new byte[] { 0x7e };


        /// <summary>
        /// 包尾的对象池
        /// </summary>
        private byte[] packageFoot = new byte[] { 0x7e };


        /// <summary>
        /// Bytes of the frame being assembled. They are kept across calls, so one frame may span
        /// several received buffers.
        /// </summary>
        List<byte> bytes = new List<byte>();

        /// <summary>
        /// 拆分后的协议队列
        /// </summary>
        internal Queue<byte[]> ProtocolEntityQueue = new Queue<byte[]>(500);

        #endregion
        /// <summary>
        /// True once a head has been matched and the splitter is waiting for the foot. The foot is
        /// searched for only while this is set.
        /// </summary>
        bool FindPackageHead = false;

        /// <summary>
        /// 查找包头的位移
        /// </summary>
        int findHeadindex = 0;

        /// <summary>
        /// 查找包尾的位移
        /// </summary>
        int findFootIndex = 0;


        ResponsedEntity response = new ResponsedEntity();



        #region 对象池 属性

        /// <summary>
        /// 接受池
        /// </summary>
        public SyncReceiver()
        {

        }

        /// <summary>
        /// 设置新包头
        /// </summary>
        /// <param name="protocolhead">新协议头</param>
        /// <param name="protocolfoot">新协议尾</param>
        public SyncReceiver(byte[] protocolhead, byte[] protocolfoot = null)
        {
            // The setters ignore null, so a null head or foot keeps the default single 0x7e byte.
            PackageHead = protocolhead;
            PackageFoot = protocolfoot;
        }
        /// <summary>
        /// 一个分包里面最大字节数
        /// </summary>
        public int MaxProtocolBinary
        {
            get { return maxProtocolBinary; }
            set { maxProtocolBinary = value; }
        }

        /// <summary>
        /// 当前协议解析线程
        /// </summary>
        public Task PraseProtocolTask
        {
            get { return task; }
        }
        /// <summary>
        /// 协议处理完成执行的事件
        /// </summary>
        public Action<BaseTcpProtocolEntity, SyncPoint> ProtocolReceivedHandler
        {
            get { return _ProtocolReceivedHandler; }
            set { _ProtocolReceivedHandler = value; }
        }

        public SyncPoint SyncPoint
        {
            get { return _SyncPoint; }
            set { _SyncPoint = value; }
        }
        /// <summary>
        /// 原生缓冲等待拆分队列
        /// </summary>
        internal Queue<Byte[]> ReceiveByteArrayQueue
        {
            get { return receiveByteArrayQueue; }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 写入原生数据流
        /// </summary>
        public void Receive(byte[] buff)
        {
            // Locks the queue itself, the same lock ProcessBytes takes to dequeue, because
            // Queue<T> is not thread-safe.
            lock (receiveByteArrayQueue)
            {
                receiveByteArrayQueue.Enqueue(buff);
            }
        }

        #region 解析协议

        /// <summary>
        /// 启动新线程解析协议
        /// </summary>
        public bool StartParseProtocol(int _maxProtocolBinary = 10485760)
        {
            // A new start is allowed only when no splitting task exists or the previous one has
            // ended.
            if (task == null ||
                task.IsCanceled ||
                task.IsCompleted ||
                task.IsFaulted)
            {
                // The limit passed here replaces any value set through MaxProtocolBinary. The
                // default, 10485760, is 10 MiB.
                maxProtocolBinary = _maxProtocolBinary;


                IsRuning = true;
                tasksource = new CancellationTokenSource();
                CancellationToken token = tasksource.Token;
                // The loops test IsRuning, not the token, so they stop when StopParseProtocol or
                // an error clears the flag.
                task = new Task(SplictProtocol, token);
                task.Start();


                // The parsing task is not stored; it runs until IsRuning becomes false.
                Task task1 = new Task(ParsePortocol, token);
                task1.Start();


                return true;
            }
            else
            {
                StatusLogDiagnostics.Instance.Write(torsaLin.Logs.EventType.ERROR, "数据同步节点接收器当前正经进行开始解析指令,请不要重复调用");
                return false;
            }

        }

      

        /// <summary>
        /// 停止解析协议
        /// </summary>
        public void StopParseProtocol()
        {
            // Clearing the flag ends both loops after their current pass.
            IsRuning = false;

            if (tasksource != null)
            {
                tasksource.Cancel();
            }


            // The remaining raw buffers and frames are then processed on the calling thread, so
            // data queued before the stop is still framed and dispatched.
            while (receiveByteArrayQueue.Count>0)
            {
                ProcessBytes(true);
            }

            while (ProtocolEntityQueue.Count>0)
            {
                ParsePortocolItem(true);
            }

        }

        #endregion


        /// <summary>
        /// 协议头
        /// </summary>
        public byte[] PackageHead
        {
            get
            {
                return packageHead;
            }
            set
            {
                if (value != null)
                {
                    packageHead = value;

                }
            }
        }


        /// <summary>
        /// 协议尾
        /// </summary>
        public byte[] PackageFoot
        {
            get
            {
                return packageFoot;
            }
            set
            {
                if (value != null)
                {
                    packageFoot = value;
                }
            }
        }





        /// <summary>
        /// 开始自旋
        /// </summary>
        protected void SplictProtocol()
        {
            IsRuning = true;

            while (IsRuning)
            {
                ProcessBytes(true);
            }
        }


        /// <summary>
        /// Takes at most one buffer per call and feeds it byte by byte through a head/foot matcher.
        /// findHeadindex and findFootIndex count how many bytes of the head or foot have matched so
        /// far, and both reset to 0 on a mismatch. A completed head flushes the bytes before it as
        /// a frame and restarts the accumulator with the head bytes. A completed foot, while
        /// FindPackageHead is set, queues the whole accumulator from head to foot.
        /// </summary>
        internal void ProcessBytes(bool canSleep = true)
        {
         
            Byte[] buff = null;


            lock (receiveByteArrayQueue)
            {
                if (receiveByteArrayQueue.Count > 0)
                {
                    buff = receiveByteArrayQueue.Dequeue();
                }
            }


            try
            {

                if (buff != null)
                {



                    lock (bytes)
                    {
                        for (int i = 0; i < buff.Length; i++)
                        {

                            byte item = buff[i];

                            // Size cap: once the accumulator holds maxProtocolBinary bytes it is
                            // emptied and matching continues, so an oversized frame is lost.
                            if (maxProtocolBinary <= bytes.Count)
                            {
                                bytes.Clear();
                            }

                            bytes.Add(item);


                            // Heads are matched only while no frame is open. With the default head
                            // and foot, both 0x7e, a 0x7e byte opens a frame when none is open and
                            // closes it otherwise.
                            if (packageHead.Length > 0 && item == packageHead[findHeadindex] && !FindPackageHead)
                            {

                                if (findHeadindex == packageHead.Length - 1)
                                {
                                    Interlocked.Exchange(ref findHeadindex, 0);

                                    if (!FindPackageHead)
                                    {
                                        FindPackageHead = true;
                                    }

                                    // Drops the head bytes just matched and keeps the bytes
                                    // received before them.
                                    byte[] f = bytes.Take(bytes.Count - packageHead.Length).ToArray();

                                    // Example with head 7E: the stream 01 02 7E leaves bytes as
                                    // [01 02 7E]. f is then [01 02], which is longer than the
                                    // head, so it is queued as a frame even though no head came
                                    // first. bytes then becomes [7E].
                                    if (f.Length > packageHead.Length)
                                    {
                                        lock (ProtocolEntityQueue)
                                        {
                                            ProtocolEntityQueue.Enqueue(f);
                                        }
                                    }
                                    bytes.Clear();

                                    bytes.AddRange(packageHead);

                                    // Skips the foot check, so the byte that completes the head
                                    // cannot also count as the foot.
                                    continue;

                                }
                                else
                                {
                                    Interlocked.Increment(ref findHeadindex);

                                }

                            }
                            else
                            {
                                Interlocked.Exchange(ref findHeadindex, 0);

                                // With an empty head, every byte opens a frame, so only the foot
                                // delimits frames.
                                if (!FindPackageHead && packageHead.Length == 0)
                                {
                                    FindPackageHead = true;
                                }
                            }

                            if (packageFoot != null && packageFoot.Length > 0 && FindPackageHead)
                            {
                                if (item == packageFoot[findFootIndex])
                                {

                                    if (findFootIndex == packageFoot.Length - 1)
                                    {
                                        // Example with head and foot 7E: the stream 7E 01 02 7E
                                        // leaves bytes as [7E 01 02 7E] at the last byte. That
                                        // array is queued whole and the accumulator is cleared.
                                        byte[] r = bytes.ToArray();

                                        if (r.Length >= packageFoot.Length)
                                        {
                                            lock (ProtocolEntityQueue)
                                            {
                                                ProtocolEntityQueue.Enqueue(r);
                                            }
                                            bytes.Clear();
                                        }


                                        // Closing the frame resets the matcher so that the next
                                        // head can open a new one.
                                        FindPackageHead = false;
                                        Interlocked.Exchange(ref findFootIndex, 0);
                                    }
                                    else
                                    {
                                        Interlocked.Increment(ref findFootIndex);
                                    }

                                }
                                else
                                {
                                    Interlocked.Exchange(ref findFootIndex, 0);
                                }
                            }
                        }


                    }
                }
                else
                {
                    // The dedicated loop waits 5 ms when there is nothing to do.
                    // TaskReceiverProtocolResolve passes false, so its draining never pauses.
                    if (canSleep)
                    {
                        Thread.Sleep(5);
                    }
                }


            }
            catch (Exception ex)
            {
                // On any error the loops are stopped, and Dispose drains what is left of both
                // queues on this thread. The logged count is raw buffers plus frames still
                // waiting.
                IsRuning = false;
                LogProvider.Create().Write(EventType.ERROR, string.Format("处理协议线程出现问题,未处理数据量{0},稍后将自动处理完末处理数据,出错原因:{1}", receiveByteArrayQueue.Count + ProtocolEntityQueue.Count, ex));
                this.Dispose();

            }
        }

        /// <summary>
        /// 线程自旋
        /// </summary>
        protected void ParsePortocol()
        {
            while (IsRuning)
            {
                ParsePortocolItem(true);
            }
        }


        /// <summary>
        /// Takes one frame, checks its framing and type code, and hands it to the parser registered
        /// for that code. Errors are logged and swallowed, so one bad frame does not end the
        /// calling loop.
        /// </summary>
        internal void ParsePortocolItem(bool canSleep = true)
        {

            try
            {

                byte[] protocolbuf = null;
   

                // The count is read outside the lock; only the dequeue is locked against the
                // splitter's enqueue.
                if (ProtocolEntityQueue.Count > 0)
                {
                    
                    lock (ProtocolEntityQueue)
                    {
                        protocolbuf = ProtocolEntityQueue.Dequeue();
                    }
                }

                if (protocolbuf == null)
                {
                    if (canSleep)
                    {
                        // When nothing is queued and sleeping is allowed, the call waits 100 ms.
                        Thread.Sleep(100);
                    }
                    return;
                }




                 // All checks below apply to the result of the Decape extension, not to the frame
                 // as split.
                 byte[] messageContent = protocolbuf.Decape();



                if (messageContent.Length > packageFoot.Length && messageContent.Length > packageHead.Length)
                {


              
                    // Frames of 4 bytes or fewer are dropped without logging.
                    if (messageContent.Length <= 4)
                    {
                        return;
                    }

                    // These checks use a fixed 0x7e, whatever PackageHead and PackageFoot are set
                    // to.
                    if (messageContent[0] != 0x7e || messageContent[messageContent.Length - 1] != 0x7e)
                    {
                        return;
                    }

                    // Bytes 1 and 2 form the type code in the machine's byte order. On a
                    // little-endian machine, AA EA reads as 0xEAAA.
                    UInt16 protocolType = BitConverter.ToUInt16(messageContent, 1);



                    // Frames of type 0xEAAA only increment a shared counter atomically. Every
                    // other type is written to the receive log together with this SyncPoint.
                    if (protocolType == 0xeaaa)
                    {
                        Interlocked.Add(ref SyncPointManager.Instance.receiveRealTimeDataCount, 1);
                    }
                    else 
                    {

                        StatusLogDiagnostics.Instance.WriteReceive(messageContent, this.SyncPoint);

                    }



                    // An unregistered type code is skipped silently. If ProtocolReceivedHandler is
                    // null, invoking it throws and the catch below logs the error.
                    TorsaLin.Utilities.Protocol.ITcpParse tcpparse = PluginModulesManager.Instance.GetTcpParse(protocolType);
                    if (tcpparse != null)
                    {
                        var item = tcpparse.Decompose(messageContent);
                        ProtocolReceivedHandler(item, this.SyncPoint);


                    }

                   

                }
          
            }
            catch (Exception ex)
            {

                StatusLogDiagnostics.Instance.Write(EventType.ERROR, string.Format("解析协议异常:{0}", ex));

            }
        }


        #endregion

        #region Dispose 

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="can">是否释放</param>
        public void Dispose(bool can)
        {
            // Disposes only when can is true.
            if (can)
            {
                this.Dispose();
            }
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        /// <remarks>
        /// 关闭线程
        /// 
        /// </remarks>
        public void Dispose()
        {
            // Disposing is the same as StopParseProtocol: it clears the flag, cancels the token
            // and drains both queues.
            StopParseProtocol();
        }


        #endregion

    }
}
