/*
 * Receives frames from a UDP server, fans each protocol payload out to every registered
 * ForwardProcess and sends a reply for each frame. ReceiveFrame is the server's callback; it
 * pushes the protocol into inAccessSourcQueue and the whole frame into answersQueue. Cycle wraps
 * each popped protocol in one ForwardData and enqueues it to every target. CycleAnswers hands each
 * frame to a MultiplySendHelper, whose handler SendAnswers sends the reply asynchronously over
 * UDP. Start launches the server and both loops, and targets must be started before they are added
 * to FowardTargets.
 */
using torsaLin.Logs;
using TorsaLin.Forward.Connection;
using TorsaLin.Forward.InAccess;
using TorsaLin.Utilities;
using TorsaLin.Utilities.BaseSocket;
using TorsaLin.Utilities.Queue;
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace TorsaLin.Forward.Core
{
    /// <summary>
    /// torsaLin 数据接收转发逻辑流
    /// </summary>
    public class InAccessProcess
    {
        /// <summary>
        /// inCom实时车辆数据服务端
        /// </summary>
        private TorsaLinUdpDataServer udpserver;

        /// <summary>
        /// TorsalinProtocol -> BaseExchangeProtocol -> 多个ForwardData 
        /// </summary>
        private SourceDataEntityQueueDispath inAccessSourcQueue = new SourceDataEntityQueueDispath();

        /// <summary>
        /// torsalinProtocol数据接入队列 转发处-BaseExchangeProtocol -> 多个ForwardData 
        /// </summary>
        public SourceDataEntityQueueDispath InAccessSourcQueue => inAccessSourcQueue;

        /// <summary>
        /// 转发目标类
        /// </summary>
        private ConcurrentBag<ForwardProcess> fowardTargets = new ConcurrentBag<ForwardProcess>();

        /// <summary>
        /// 转发目标类
        /// </summary>
        public ConcurrentBag<ForwardProcess> FowardTargets => fowardTargets;

        /// <summary>
        /// The server task starts first, so frames can arrive before the answer loop runs. They
        /// wait in answersQueue until CycleAnswers picks them up.
        /// </summary>
        public void Start()
        {
            CreateServer();
            CreateAnswers();
            Task.Factory.StartNew(Cycle);//源数据分发转发处进行 转发业务逻辑 BaseExchangeProtocol -> 多个ForwardData 
        }

        /// <summary>
        /// 关闭接收服务端
        /// </summary>
        public void Stop()
        {
            try
            {
                // Only the UDP server is stopped; Cycle and CycleAnswers keep polling. If Start
                // never ran, udpserver is null, and the resulting exception is logged like any
                // other.
                udpserver.Stop();
            }
            catch (Exception e)
            {
                LogProvider.Create().Write(EventType.Error, string.Format("关闭incom 数据接入出现异常:{0}", e));

            }
        }

        /// <summary>
        /// 应答发送对象
        /// </summary>
        protected TorsaLin.Forward.Connection.MultiplySendHelper AnswerSendHelper;

        /// <summary>
        ///  创建公用应答回复
        /// </summary>
        protected void CreateAnswers()
        {
            // The helper is built once, and SendHandler routes each prepared reply to SendAnswers.
            LazyInitializer.EnsureInitialized<MultiplySendHelper>(ref AnswerSendHelper, () => {
             
                AnswerSendHelper = new MultiplySendHelper(2);
                AnswerSendHelper.Start();
                AnswerSendHelper.SendHandler = SendAnswers;
                return AnswerSendHelper;
             }
          );
           
          // This loop is started on every CreateAnswers call, outside the one-time initializer.
          Task.Factory.StartNew(CycleAnswers);
        }

        /// <summary>
        /// 创建udp服务端
        /// </summary>
        protected void CreateServer()
        {
            int port = 63028;
            // Without an inPort setting the port stays 63028. If the setting is present but is not
            // a number, TryParse leaves 0 in port.
            if (ConfigurationManager.AppSettings.AllKeys.Contains("inPort"))
            {
                int.TryParse(ConfigurationManager.AppSettings["inPort"], out port);
            }

            LazyInitializer.EnsureInitialized<TorsaLinUdpDataServer>(ref udpserver, () =>
            {
                udpserver = new TorsaLinUdpDataServer();
                // The callback is attached before Start, so every frame has a handler. Start runs
                // on its own task, so CreateServer returns at once.
                udpserver.ReceiveFrame = ReceiveFrame; //车辆真实数据接入到应答信息体,业务逻辑
                Task.Factory.StartNew(() => udpserver.Start(port));//启动真实数据服务端
                return udpserver;
            });
        }

        /// <summary>
        /// incom接收服务端接收返回真实数据
        /// </summary>
        /// <param name="ent"></param>
        internal void ReceiveFrame(TorsaLinProtocolAppendInfo ent)
        {
            // Frames without a protocol get neither forwarding nor a reply, and they are not
            // counted.
            if (ent.Protocol != null)
            {
                //将数据加入到转发队列和应答队列
                inAccessSourcQueue.Push(ent.Protocol);

                answersQueue.Push(ent);
                PerfmonInfoinAccess.AddValue(1);
            }

        }

        /// <summary>
        /// 循环处理转发给各个数据队列
        /// </summary>
        protected virtual void Cycle()
        {
            while (true)
            {
                ToForwardData();
            }
        }

        /// <summary>
        /// 实际源数据进行转发处理
        /// </summary>
        protected void ToForwardData()
        {
            if (InAccessSourcQueue != null)
            {
                var entity = InAccessSourcQueue.Pop();
                if (entity == null)
                {
                    Thread.Sleep(5);
                }
                else
                {
                    // All targets receive this same ForwardData instance rather than copies of it.
                    ForwardData sendData = new ForwardData() { Vin = entity.Vin, SourceData = entity };//生成一个ForwardData

                    //对每个转发目标进行 数据发送 , 可以改用Parrall不过会导致消耗资源更高
                    foreach (var item in fowardTargets)
                    {
                        // Each target must already be started, because ForwardDataQueue stays null
                        // until ForwardProcess.Start runs. A target added later only receives
                        // items popped after it joined the bag.
                        item.ForwardDataQueue.Enqueue(sendData);//加入队列
                        item.PerfmonInfoForwardData.AddValue(1);
                    }
                }
            }
        }

        /// <summary>
        /// 应答队列
        /// </summary>
        internal BaseQueue<TorsaLinProtocolAppendInfo> answersQueue = new BaseQueue<TorsaLinProtocolAppendInfo>() { MaxQueue = 250000 };

        /// <summary>
        /// 循环给公用的例程发送应答信息
        /// </summary>
        protected void CycleAnswers()
        {
            while (true)
            {
                Answers();
            }
        }

        /// <summary>
        /// 应答对象发送
        /// </summary>
        public void Answers()
        {
            // Pop returns null when the queue is empty, and the loop then waits 5 ms.
            var entity = answersQueue.Pop();
            if (entity == null)
            {
                Thread.Sleep(5);
            }
            else
            {
                try
                {
                    //由固定方法SendAnswers进行发送
                    var guid = System.Guid.NewGuid().ToByteArray();
                    // Protocol is non-null here because ReceiveFrame only queues frames that carry
                    // one. A new GUID is generated for every reply.
                    AnswerSendHelper.Push(entity.Protocol.Vin, entity.Handler, entity.Point, guid, ProtocolType.Udp);
                }
                finally
                {
                    // Before going back to its pool, the frame drops its socket, endpoint and
                    // protocol references. Because this is in finally, it happens even if Push
                    // throws.
                    if (entity.Pool != null)
                    {
                        entity.Point = null;
                        entity.Handler = null;
                        entity.Protocol = null;
                        entity.Pool.Push(entity);
                    }

                }
            }
        }

        /// <summary>
        /// 当前应答对象池大小
        /// </summary>
        public int AnswerPoolCount
        {
            get
            {
                // Requires CreateAnswers to have run, since AnswerSendHelper is null before that.
                return AnswerSendHelper.Pool.PoolCount;
            }
        }

        /// <summary>
        /// 回复应答
        /// </summary>
        /// <param name="sendBytes"></param>
        /// <param name="handler"></param>
        /// <param name="endPoint"></param>
        private bool SendAnswers(byte[] sendBytes, Socket handler, EndPoint endPoint)
        {//多路复用 SendHelper 本身已经释放了队列,现在加入批量的队列

            // Returns false only when there is no socket. Null bytes are skipped but still report
            // true.
            if (handler != null)//需要进行加入的批量队列
            {
                if (sendBytes != null)
                {
                    udpSendHelper.SendToAsyncByUDP(handler, sendBytes, endPoint, SendUdpComplete,null);
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 发送ReplyUdpAnswer 回调
        /// </summary>
        /// <param name="result"></param>
        protected void SendUdpComplete(AsyncSendResult result)
        {
            // Counts each completed asynchronous reply send; the result itself is not inspected.
            PerfmonInfoAnswer.AddValue(1);
        }

        /// <summary>
        /// udp应答队列发送类
        /// </summary>
        private AsyncSocketSendHelper udpSendHelper = new AsyncSocketSendHelper();

        internal PerfmonInfo PerfmonInfoinAccess = new PerfmonInfo(5) { Name = "incom接入数据" };

        internal PerfmonInfo PerfmonInfoAnswer = new PerfmonInfo(5) { Name = "incom应答发送" };
    }
}
