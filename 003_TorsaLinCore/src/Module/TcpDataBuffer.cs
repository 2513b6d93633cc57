/*
 * Runs a two-stage pipeline for incoming TCP messages on a singleton. Callers hand raw binary
 * entities to the public Push. A parsing worker dequeues each one, picks a parser by the sequence
 * code read from its payload, and enqueues the decoded result as a pooled process entity. A second
 * worker dequeues those and hands each to the matching logic handler. Each queue is guarded by
 * locking on itself, and entities from both stages go back to their pools after use.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Pool;
using torsaLin.Logs;
using TorsaLin.Protocol.Manager;
using TorsaLin.Utilities.Protocol;
namespace TorsaLin.Core.Module
{
    public class TcpDataBuffer
    {
        private static TcpDataBuffer _instance;

        private readonly System.Collections.Generic.Queue<TcpBinaryEntity> _waitParsingQueue;
        private readonly System.Collections.Generic.Queue<WaitTcpProcessEntity> _waitProcessQueue;

        private bool isRunning;
        private IPluginRefrectionManager pluginRefrectionManager=PluginRefrectionManager.Instance;
         
        public static TcpDataBuffer Create()
        {
            // Builds the instance lazily on the first call, which also starts both workers; later
            // calls return the same object.
            return _instance ?? (_instance = new TcpDataBuffer());
        }

        public TcpDataBuffer()
        {
            // The flag is set before the workers start so their loops do not exit at once; setting
            // IsRunning to false later ends both loops after their current item.
            IsRunning = true;
            if (_waitParsingQueue == null)
            {
                // 5000 is only the starting capacity; the queue grows as needed.
                _waitParsingQueue = new Queue<TcpBinaryEntity>(5000);
            }
            if (_waitProcessQueue == null)
            {
                _waitProcessQueue = new Queue<WaitTcpProcessEntity>(5000);
            }

            var t = new TaskEx(RunParsingProtocol)
            {
                StartTime = DateTime.Now,
                ThreadName = "RunParsingProtocol TCP协义解析线程",
                AutoReRun = true
            };
            t.Start();
            ThreadManager.Instance.Add(t);
            var t2 = new TaskEx(RunProcessData)
            {
                StartTime = DateTime.Now,
                ThreadName = "RunProcessData TCP协义逻辑处理线程",
                AutoReRun = true
            };
            t2.Start();
            ThreadManager.Instance.Add(t2);
        }

        public bool IsRunning
        {
            get { return isRunning; }
            set { isRunning = value; }
        }

        public void Push(TcpBinaryEntity entity) {
            lock (_waitParsingQueue) {
                _waitParsingQueue.Enqueue(entity);
            }
        }

        private void Push(WaitTcpProcessEntity entity) {
            lock (_waitProcessQueue) {
                _waitProcessQueue.Enqueue(entity);
            }
        }
       
        private void RunParsingProtocol()
        {
            while (IsRunning)
            {
                ParsingProtocol();
            }
        }

        private void ParsingProtocol() {

            try
            {
                TcpBinaryEntity webEntity = null;
                // The lock is held only for the dequeue, so producers calling Push are not blocked
                // while a message is parsed; an empty queue costs a 1 ms sleep.
                lock (_waitParsingQueue) {
                    if (_waitParsingQueue.Count > 0) webEntity = _waitParsingQueue.Dequeue();
                }
                if (webEntity == null) {
                    System.Threading.Thread.Sleep(1);
                    return;
                }

                //查找数据处理解析程序
                var msgseq = BitConverter.ToUInt16(webEntity.Data, 1);
                // The sequence code is the UInt16 at byte offset 1 of the payload, read in machine
                // byte order (little-endian on common platforms); e.g. bytes 02 10 at offsets 1
                // and 2 give 0x1002.
                var parse = pluginRefrectionManager.GetTcpParse(msgseq);
                if (parse != null)
                {
                    var baseEntity = parse.Decompose(webEntity.Data);
                    var entity = TcpProcessEntityPool.Create().Pop();
                    entity.ProtocolEntity = baseEntity;
                    entity.Serial = webEntity.Serial;
                    entity.SocketHandler = webEntity.SocketHandler;
                    // Create() returns this same singleton when the buffer was built through
                    // Create, so the decoded entity lands in its own process queue.
                    Create().Push(entity);
                }
                else
                {
                    LogProvider.Create().Write(EventType.Error, string.Format("系统没有找到对应的 TCP协义解析方法,请确认是否添加 MSGSEQ:{0}",msgseq));
                }

                // The raw entity is returned to its pool whether or not a parser was found.
                TcpBinaryEntityPool.Create().Push(webEntity);
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Error, ex);
            }
        }
        private void RunProcessData()
        {
            while (IsRunning)
            {
                ProcessData();
            }
        }

        private void ProcessData()
        {
            try
            {
                //取队列中第一数据
               WaitTcpProcessEntity entity=null;
			   lock (_waitProcessQueue) {
                    if (_waitProcessQueue.Count > 0) entity = _waitProcessQueue.Dequeue();
                }
                if (entity == null) {
                    System.Threading.Thread.Sleep(1);
                    return;
                }

                //查找 协义处理模板
                var logic = pluginRefrectionManager.GetTcpLogic(entity.ProtocolEntity.MSGSEQ);
                if (logic != null)
                {
                    // DoWork runs on this worker thread, so a slow handler holds up every later
                    // message in the queue.
                    logic.DoWork(entity);
                }
                else
                {
                    LogProvider.Create().Write(EventType.Error, string.Format("系统没有找到对应的 TCP逻辑处理,请确认是否添加 MSGSEQ:{0}", entity.ProtocolEntity.MSGSEQ));
                }

                // The process entity goes back to its pool once the handler returns, or right away
                // when no handler was found.
                TcpProcessEntityPool.Create().Push(entity);
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Error, ex);
            }
        }
    }
}
