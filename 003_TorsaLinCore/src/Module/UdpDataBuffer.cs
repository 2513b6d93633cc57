/*
 * Buffers received UDP packets through two stages on a singleton. Received state objects are
 * pushed into a parsing queue. A parsing worker decodes each one into a protocol entity stamped
 * with its length and arrival time, wraps it in a pooled process entity with the sender's handler
 * and endpoint, and queues it. A processing worker then dispatches each entity by its AFN code to
 * a logic handler. Every enqueue and dequeue locks the queue itself; both queues are internal, and
 * startup code reads the process queue to choose a garbage-collection generation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using TorsaLin.Utilities;
using TorsaLin.Utilities.BaseSocket;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Pool;
using torsaLin.Logs;
using TorsaLin.Protocol.Manager;
using TorsaLin.Utilities.Protocol;
using System.Threading;

namespace TorsaLin.Core.Module
{
    /// <summary>
    /// 系统数据缓存，系在包含缓存队列及相应操作。
    /// </summary>
    public class UdpDataBuffer
    {
        private static UdpDataBuffer _instance;
        //等待解析数据
        internal readonly Queue<StateObject> _waitParsingData;

        //等待处理的实体对像
        internal readonly Queue<WaitUdpProcessEntity> _waitProcessEntities;

        private bool isWorking;

        private IBaseUdpProtocolEntityMethod ProtocolMethod = new BaseUdpProtocolEntityMethod();

        private IPluginRefrectionManager ProtocolManager = PluginRefrectionManager.Instance;

        public static UdpDataBuffer Create()
        {
            // Creates the instance lazily on the first call, which also starts both workers; later
            // calls return the same object.
            return _instance ?? (_instance = new UdpDataBuffer());
        }

        public UdpDataBuffer()
        {
            var aa = ProtocolManager.UDPLogicDictionary;
            // Set before the workers start so their loops run; setting IsWorking to false ends
            // each loop after its current item and logs a warning on exit.
            IsWorking = true;
            if (_waitParsingData == null)
                _waitParsingData = new Queue<StateObject>(CoreConfig.Create().MaxTerminalCount);
            if (_waitProcessEntities == null)
                _waitProcessEntities = new Queue<WaitUdpProcessEntity>(CoreConfig.Create().MaxTerminalCount);


            var t = new TaskEx(ParseWork)
            {
                StartTime = DateTime.Now,
                ThreadName = "ParseWork 解析协义线程",
                AutoReRun = true
            };
            t.Start();
            ThreadManager.Instance.Add(t);
            var t2 = new TaskEx(ProcessWork)
            {
                StartTime = DateTime.Now,
                ThreadName = "ProcessWork 逻辑处理线程",
                AutoReRun = true
            };
            t2.Start();
            ThreadManager.Instance.Add(t2);
        }

        public bool IsWorking
        {
            get { return isWorking; }
            set { isWorking = value; }
        }

        public void Push(StateObject message) {
            lock (_waitParsingData) {
                _waitParsingData.Enqueue(message);
            }
        }

        /// <summary>
        /// Public entry that queues an already-built process entity and skips the parsing stage.
        /// </summary>
        public void Push(WaitUdpProcessEntity entity) {
            lock (_waitProcessEntities) {
                _waitProcessEntities.Enqueue(entity);
            }
        }

        #region 将收集到的数据包拆解(等待解析)
        private void ParseWork()
        {
            // Exceptions from each iteration are caught and logged so a single failure does not
            // end the worker loop.
            while (IsWorking)
            {
                try
                {
                    DoParsing();
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Error, ex);
                }
            }
            LogProvider.Create().Write(EventType.Warning, "退出数据解析.");
        }

        private void DoParsing() {

            StateObject stateObject = null;
           
            lock (_waitParsingData) {
                if (_waitParsingData.Count > 0) {
                    stateObject = _waitParsingData.Dequeue();
                }
            }

            if (stateObject == null) {
                System.Threading.Thread.Sleep(1);
                return;
            }

            try
            {
                // Only the slice of the shared receive buffer that starts at Offset and runs for
                // Length bytes is decoded; a pooled process entity is filled only when decoding
                // succeeds.
                var protocolEntity = ProtocolMethod.Decompose(stateObject.ReceiveBuffer.Data, stateObject.Length, stateObject.ReceiveBuffer.Offset, null);
                //db长度用于发送报文
                protocolEntity.Length = stateObject.Length;
                //db报文到达时间 
                protocolEntity.TravelTime = DateTime.Now;
                var entity = UdpProcessEntityPool.Create().Pop();
                entity.Handler = stateObject.Handler;
                entity.Point = stateObject.Point;
                entity.ProtocolEntity = protocolEntity;
                lock (_waitProcessEntities) {
                    _waitProcessEntities.Enqueue(entity);
                }

            }
            catch (Exception)
            {
                // On failure the same slice is logged as space-separated hex and the packet is
                // dropped.
                LogProvider.Create().Write(EventType.Error, "解析 [ " + stateObject.ReceiveBuffer.Data.ByteArray2HexString(stateObject.ReceiveBuffer.Offset, stateObject.Length, " ") + " ] 失败.");
            }

            //还回这个缓冲区
            if (stateObject.Pool != null)
            {
                // The state object goes back to its pool, when it has one, after both success and
                // failure.
                stateObject.Pool.Push(stateObject);
            }
        }
        #endregion

        #region 系统处理处理逻辑信息等待队列
        private void ProcessWork()
        {
            while (IsWorking)
            {
                try
                {
                    DoPorcess();
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Warning, ex);
                }
            }
            LogProvider.Create().Write(EventType.Warning, "退出数据处理.");
        }

        private void DoPorcess() {
            //取队列中第一数据
            WaitUdpProcessEntity entity = null;
            lock (_waitProcessEntities) {
                if (_waitProcessEntities.Count > 0) {
                    entity = _waitProcessEntities.Dequeue();
                }
            }

            if (entity == null) {
                // An empty queue costs a 2 ms sleep here, against 1 ms on the parsing side.
                System.Threading.Thread.Sleep(2);
                return;
            }

            try {
                //查找 协义处理模板
                var logic = ProtocolManager.GetUDPLogic(entity.ProtocolEntity.Afn);
                if (logic != null) {
                    logic.BeginWork(entity);
                } else {
                    LogProvider.Create().Write(EventType.Error, string.Format("系统没有找到对应的 数据单元处理逻辑,请确认是否添加 AFN:{0},或者处理程序集合没在在插件目录下存放.", entity.ProtocolEntity.Afn));
                }
            } catch (Exception ex) {
                // The log holds the message, the full exception text and the base exception's
                // stack trace.
                LogProvider.Create().Write(EventType.Error,
                    "错误原因:" + ex.Message + ",错误描述:"+ex+",错误跟踪:" + ex.GetBaseException().StackTrace);

            }
            if (entity != null) {
                // The entity is returned to its pool after BeginWork returns, whether handling
                // succeeded, failed or found no handler.
                UdpProcessEntityPool.Create().Push(entity);//还回这个对像
            }
        }
        #endregion
    }
}
