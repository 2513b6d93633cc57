/*
 * Accepts terminal TCP connections, pulls frames from each connection's byte queue with
 * GetFramex6702Tox68, checks them and queues them to UdpDataBuffer. A background task closes idle
 * connections and prints throughput and queue statistics about every 10 seconds. StartListen wires
 * CallBack into the listener, starts it, then starts and registers a re-runnable TaskEx that runs
 * RunCheckTimeOut. CallBack and CheckTimeOut share the packet counters and _startTime: CallBack
 * increments them and CheckTimeOut reports and resets them. Stop clears CanRun and turns off
 * AutoReRun on the task it finds by thread name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using TorsaLin.Utilities;
using System.Diagnostics;
using TorsaLin.Utilities.Queue;
using TorsaLin.Utilities.BaseSocket;
using torsaLin.Logs;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities.Extension;
using TorsaLin.DataProvider.Buffer;
using TorsaLin.Core.TerminalSend;
using TorsaLin.Core.SyncInteractive;
using TorsaLin.Core.AlarmFault;
using TorsaLin.Core.Module;

namespace TorsaLin.Core.Sockets
{
    public class TerminalTCPServerHelper : ScmdListenHelper
    {
        protected System.Timers.Timer timer = new System.Timers.Timer();

        readonly TcpConnetionQueue tcpConnetionQueue = new TcpConnetionQueue();
        
        public TcpConnetionQueue TcpConnetionQueue { get { return tcpConnetionQueue; } }
        /// <summary>
        /// Keeps RunCheckTimeOut looping; only Stop sets it to false.
        /// </summary>
        protected bool CanRun = true;
        
        /// <summary>
        /// Starts a month ahead so the first CallBack resets it to when data first arrives; after
        /// that, each CheckTimeOut report moves it forward.
        /// </summary>
        DateTime _startTime = DateTime.Now.AddMonths(1);
        /// <summary>
        /// _realPackCount is reset after each report to give a per-interval rate, while _packCount
        /// stays cumulative.
        /// </summary>
        long _realPackCount = 0;
        long _packCount = 0;

        /// <summary>
        /// Pooled StateObjects get buffers of TCReceiveBuffSize; frames larger than that bypass the
        /// pool in CallBack.
        /// </summary>
        protected StateObjectPool Pool = new StateObjectPool(CoreConfig.Create().MaxTerminalCount,
            CoreConfig.Create().OptionConfig.TCReceiveBuffSize);


        protected override void StartListen()
        {
            // The listener is created only once, so a later StartListen reuses it and just
            // re-initialises and restarts it.
            if (_listenHandler == null)
                _listenHandler = new TCPServerHelper(CoreConfig.Create().MaxTerminalCount,
                    CoreConfig.Create().OptionConfig.TCReceiveBuffSize);
            _listenHandler.Init(CallBack, NitifyCall,CoreConfig.Create().OptionConfig.TCReceiveBuffSize*5);
            _listenHandler.Start(_ipAddress, _port);
            BlockHandler.Set();

            // This thread name is also the key Stop uses to find the task, so the two strings must
            // stay identical.
            TaskEx taskEx = new TaskEx(RunCheckTimeOut)
            {
                AutoReRun = true,
                StartTime = DateTime.Now,
                ThreadName = "TerminalTCPServerHelper ,终端TCP联接服务,超时检查线程"
            };
            taskEx.Start();

            ThreadManager.Instance.Add(taskEx);
                
        }

        protected void RunCheckTimeOut()
        {
            // Check first, then sleep 10 s, so reports come at 10 s plus the check's running time,
            // and Stop takes effect within one sleep.
            while (CanRun)
            {
                CheckTimeOut();
                Thread.Sleep(10000);
            }
        }
        public void CheckTimeOut()
        {

            // The idle limit is twice Activity seconds. With Activity 60, a client whose last
            // extracted frame is 120 s old or more is closed, since CallBack updates
            // LastReceiveTime only when it extracts a frame. ToArray takes a copy of the list so
            // closing sockets does not disturb the enumeration.
            var timeoutItm = _listenHandler.Clients.ToArray().Where(p => p.LastReceiveTime.AddSeconds(CoreConfig.Create().OptionConfig.Activity*2) <= DateTime.Now);

            foreach (var asyncUserToken in timeoutItm)
            {
                // Errors from handlers that are already closed, disposed or missing are swallowed
                // so one token cannot stop the scan.
                try
                {
                    asyncUserToken.Handler.Close();
                }
                catch (SocketException)
                {

                }
                catch (NullReferenceException)
                {

                }
                catch (ObjectDisposedException)
                {
                }
            }



            // Each rate divides a counter by the seconds since its last reset, so 500 packets over
            // 10.0 s prints 50.00. The node write rate is further divided by the number of send
            // tasks, using 1 when there are none.
            string msg = string.Format("----接收包:{0},{1}/s;待解析:{2},待处理:{3},待写入:{4},待发送:{5};日志写:{6}/s;TOAPI待解析:{7};" +
                                       "API实时:{8},API持久:{9},API交互:{10},报警:{11},补发线程:{12},节点线程:{13},节点写:{14},API实时发:{15}/s,数据操作相关;" +
                                       "入库操作实时数据池:{16},DBC文件记录:{17},终端使用DBC文件记录:{18},DBC变量入库:{19},故障码:{20},按键报警:{21}",
                                       _packCount,
                                       (_realPackCount / (DateTime.Now - _startTime).TotalSeconds).ToString("f2"),
                                       UdpDataBuffer.Create()._waitParsingData.Count,
                                       UdpDataBuffer.Create()._waitProcessEntities.Count,
                                       TerminalMessageRecord.Create().taskDic.Values.Sum(p => p.Queuedata.Count),
                                       TerminalSendBuffer.Instance.queue.Count,
                                       (TerminalMessageRecord.Create().WriteRealCount /
                                        (DateTime.Now - TerminalMessageRecord.Create().startTime).TotalSeconds).ToString("f2"),
                                       RealDataTransmissionSendBuffer.Instance.ParseTasks.Values.Sum(p=>p.Queuedata.Count),
                                       RealDataTransmissionSendBuffer.Instance.dicTagTasks.Values.Where(p=>p.SyncPoint.SyncPointType!=SyncPointType.extendbms).Sum(p => p.Queuedata.Count),
                                       RealDataTransmissionSendBuffer.Instance.dicTagTasks.Values.Where(p => p.SyncPoint.SyncPointType == SyncPointType.extendbms).Sum(p => p.Queuedata.Count),
                                       SyncDataInteractiveSendBuffer.Instance.sendQueue.Count,
                                       TerminalAlarmBuffer.Instance.realQueue.QueueCount,
                                       RealDataTransmissionSendBuffer.Instance.realDesk.persistence.ReissueTasks.Count,
                                       RealDataTransmissionSendBuffer.Instance.realDesk.Sendtasks.Count,
                                       (RealDataTransmissionSendBuffer.Instance.realDesk.WritePackCount /
                                        (DateTime.Now - RealDataTransmissionSendBuffer.Instance.realDesk.startTime).
                                            TotalSeconds/(RealDataTransmissionSendBuffer.Instance.realDesk.Sendtasks.Count>0?RealDataTransmissionSendBuffer.Instance.realDesk.Sendtasks.Count:1))
                                           .ToString("f2"), (RealDataTransmissionSendBuffer.Instance.SendCount/(DateTime.Now - RealDataTransmissionSendBuffer.Instance.startTime).TotalSeconds).ToString("f2"), DataBuffer.Create().BufferSize, TorsaLin.DataProvider.Buffer.DBCFileBuff.Create().BufferSize, TorsaLin.DataProvider.Buffer.DbcTerminalUsedRecordBuffer.Create().BufferSize, TorsaLin.DataProvider.Buffer.DBCVarinameBuffer.Create().BufferSize, TorsaLin.DataProvider.Buffer.FaultBuffer.Create().BufferSize, TorsaLin.DataProvider.Buffer.PressKeyAlarmBuffer.Create().BufferSize);
            Console.WriteLine(msg);
            Trace.WriteLine(msg);
            // Failure of the group send is ignored so the counter resets below still run.
            try
            {
                UDPGroup.SendStrGB2312(msg);
            }
            catch (Exception)
            {
            
            }
            // Rate counters and their start times are reset after the report so the next rate
            // covers only the next interval; _packCount is deliberately left cumulative.
            _startTime = DateTime.Now;
            Interlocked.Exchange(ref _realPackCount, 0);
            TerminalMessageRecord.Create().startTime = DateTime.Now;
            Interlocked.Exchange(ref TerminalMessageRecord.Create().WriteRealCount, 0);

            RealDataTransmissionSendBuffer.Instance.realDesk.startTime = DateTime.Now;
            Interlocked.Exchange(ref RealDataTransmissionSendBuffer.Instance.realDesk.WritePackCount, 0);
            RealDataTransmissionSendBuffer.Instance.startTime = DateTime.Now;
            Interlocked.Exchange(ref RealDataTransmissionSendBuffer.Instance.sendCount, 0);
        }

        /// <summary>
        /// Drains every available frame for one token. The token's DataQueue monitor is held only
        /// while a frame is extracted and copied; checking and queuing happen after it is released.
        /// </summary>
        protected override void CallBack(AsyncUserToken token)
        {
            bool canRunOneCircle = true;

            // True only on the first call after construction, when _startTime still holds its
            // future value.
            if (_startTime>DateTime.Now)
            {
                _startTime = DateTime.Now;
            }
            while (canRunOneCircle)
            {
                byte[] data = null;

                // On every path this object is either pushed back to its pool or handed on to
                // UdpDataBuffer.
                StateObject state = Pool.Pop();
                bool lockTaken = false;
                List<byte> dataQueue = null;
                try
                {
                    Monitor.Enter(dataQueue = token.DataQueue, ref lockTaken);

                    data = token.DataQueue.GetFramex6702Tox68();

                    // No further frame in the queue, so the method returns and the loop ends.
                    if (data == null)
                    {
                        state.Pool.Push(state);
                        return;
                    }

                    token.LastReceiveTime = DateTime.Now;

                    state.Handler = token.Handler;

                    // Without a handler the loop ends: canRunOneCircle is set to false and
                    // continue re-tests the while condition.
                    if (state.Handler == null)
                    {
                        canRunOneCircle = false;
                        state.Pool.Push(state);
                        continue;
                    }

                    state.Length = data.Length;

                    // Reading RemoteEndPoint can throw once the socket is closed or disposed; the
                    // frame is then dropped and the method returns.
                    try
                    {
                        state.Point = token.Handler.RemoteEndPoint;
                    }
                    catch (SocketException)
                    {
                        state.Pool.Push(state);
                        return;
                    }
                    catch (ObjectDisposedException)
                    {
                        state.Pool.Push(state);
                        return;
                    }

                    // Frames larger than the pooled buffer get their own StateObject. With a
                    // 1024-byte buffer and a 1500-byte frame, the pooled object goes back and one
                    // wrapping the whole frame is used instead.
                    if (data.Length > state.ReceiveBuffer.Count)
                    {
                        var own = new StateObject(new TorsaLin.Utilities.DataStructure.MemoryChunk(data, 0, data.Length)) { Handler = state.Handler, Length = state.Length, Point = state.Point };
                        state.Pool.Push(state);
                        state = own;
                    }
                    else
                        state.ReceiveBuffer.BlockCopy(data, 0, data.Length);
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(dataQueue);
                }


                // Frames that fail Check are logged as hex and skipped, and the loop moves on to
                // the next frame.
                if (!data.Check())
                {
                    // Pool is tested for null because state may be the object built for an
                    // oversized frame rather than one taken from Pool.
                    if (state.Pool != null) state.Pool.Push(state);
                    LogProvider.Create().Write(EventType.Warning,
                        "校验未通过数据:" + data.ByteArray2HexString());
                    continue;
                }
                TerminalMessageRecord.Create().Push(data);

                UdpDataBuffer.Create().Push(state);
                data = null;

                // Interlocked because callbacks for different connections and the CheckTimeOut
                // reset can touch these counters concurrently.
                Interlocked.Add(ref _packCount, 1);
                Interlocked.Add(ref _realPackCount, 1);

            }

        }

        public override void Stop()
        {
            // Stopping the loop alone is not enough while TaskEx would re-run it, so AutoReRun is
            // also turned off on the task found by its thread name.
            CanRun = false;
            base.Stop();
            var task =ThreadManager.Instance.RuningTasks.Where(p =>
                    p.ThreadName == "TerminalTCPServerHelper ,终端TCP联接服务,超时检查线程");
            if (task.Count() > 0)
            {
                var t = task.FirstOrDefault();
                if (t != null)
                {
                    t.AutoReRun = false;
                }
            }
           
        }
    }
}
