/*
 * Receives UDP datagrams and passes them to a consumer through the ReceiveFrame callback.
 * ReceiveHandler copies each datagram into a pooled FrameStateObject and pushes it onto
 * RecframeQueue. A background task started by Start loops over ParseFrame, which pops those
 * objects and wraps the sender endpoint and socket in a pooled TorsaLinProtocolAppendInfo for the
 * callback. Each frame is then cleared and returned to ReceivePool, so both sides share the queue
 * and the pools.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using TorsaLin.Utilities;
using TorsaLin.Utilities.BaseSocket;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Queue;
using torsaLin.Logs;

namespace TorsaLin.Forward.InAccess
{
    /// <summary>
    /// inCOM通讯协议接入服务端
    /// </summary>
    public class TorsaLinUdpDataServer
    {
        private UDPAsyncServer udpAsyncServer = null;
        /// <summary>
        /// 协议接入
        /// </summary>
        public Action<TorsaLinProtocolAppendInfo> ReceiveFrame { get => receiveFrame; set => receiveFrame = value; }
        private Action<TorsaLinProtocolAppendInfo> receiveFrame;

        protected BasePool<TorsaLinProtocolAppendInfo> ProtocolsAppendPool = new BasePool<TorsaLinProtocolAppendInfo>(1000, int.MaxValue - 1000, true);
        protected BasePool<FrameStateObject> ReceivePool = new BasePool<FrameStateObject>(1000, int.MaxValue - 1000, true);
        protected BaseQueue<FrameStateObject> RecframeQueue = new BaseQueue<FrameStateObject>();

        /// <summary>
        /// 启动服务
        /// </summary>
        public void Start(int port)
        {
            // EnsureInitialized runs the factory only while udpAsyncServer is null, so a repeated
            // Start keeps the open server. The parse task below is still created on every call.
            LazyInitializer.EnsureInitialized(ref udpAsyncServer, () =>
            {
                udpAsyncServer = new UDPAsyncServer(port);
                udpAsyncServer.ReceiveMaxBuffSize = 1024 * 20;
                udpAsyncServer.Handler = ReceiveHandler;
                udpAsyncServer.Open();
                LogProvider.Create().Write(EventType.Info, string.Format("创建incom,UDP数据接入服务端,端口:{0}", port));
                return udpAsyncServer;
            });

            TaskEx task = new TaskEx(CycleParse);
            task.AutoReRun = true;
            task.StartTime = DateTime.Now;
            task.ThreadName = "解析接到的inCOM协议数据线程";
            task.Start();
            ThreadManager.Instance.Add(task);

        }
        /// <summary>
        /// 停止服务
        /// </summary>
        public void Stop()
        {
            udpAsyncServer?.Dispose();
            udpAsyncServer = null;
        }

        protected void CycleParse()
        {
            while (true)
            {
                ParseFrame();
            }
        }

        //解析
        protected void ParseFrame()
        {
            FrameStateObject fso = null;
            fso = RecframeQueue.Pop();
            if (fso == null)
            {
                // Sleeping 2 ms on an empty queue keeps the endless CycleParse loop from spinning
                // a core.
                Thread.Sleep(2);
                return;
            }

            try
            {
                TorsaLinProtocolAppendInfo protocolAppendInfo = ProtocolsAppendPool.Pop();
                protocolAppendInfo.Pool = ProtocolsAppendPool;
                protocolAppendInfo.Point = fso.Point;
                protocolAppendInfo.Handler = fso.Handler;
                protocolAppendInfo.Protocol=new BaseExchangeProtocolEntity();
                receiveFrame(protocolAppendInfo);
                throw new NotSupportedException();
            }
            catch (Exception)
            {
                // The frame is logged as one unbroken hex string, with the separating spaces
                // removed.
                LogProvider.Create().Write(EventType.Error, "解析 [ " + fso.FrameBuffer.ByteArray2HexString(" ").Replace(" ", string.Empty) + " ] 失败.");
            }
            finally
            {
                // Runs whether or not the callback succeeded. It clears the frame and pushes it
                // back to its pool, and a frame without a Pool is simply dropped.
                if (fso.Pool != null)
                {
                    fso.FrameBuffer = null;
                    fso.Length = 0;
                    fso.Point = null;
                    fso.Pool.Push(fso);
                }
            }
        }

        //收报处理
        protected void ReceiveHandler(SocketAsyncEventArgs e, EndPoint ep)
        {
            // A zero-byte receive is ignored, so no pooled object is taken for it.
            if (e.BytesTransferred > 0)
            {
                int len = e.BytesTransferred;
                var receive = ReceivePool.Pop();
                receive.Pool = ReceivePool;
                receive.Length = len;
                receive.Point = ep;
                // Copying exactly BytesTransferred bytes, for example 120 out of the 20 KB receive
                // buffer, gives the frame its own array. The queued frame then no longer depends
                // on e.Buffer once this handler returns.
                var buffer = new byte[len];
                Buffer.BlockCopy(e.Buffer, 0, buffer, 0, len);
                receive.FrameBuffer = buffer;
                RecframeQueue.Push(receive);
            }
        }
    }
}
