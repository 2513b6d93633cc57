/*
 * Runs a TCP command listener. Init records the address and port; StartListen creates a pooled
 * TCPServerHelper, registers CallBack for received data and NitifyCall for dropped connections,
 * starts it, and then sets BlockHandler so anything waiting learns the listener is up. CallBack
 * splits buffered bytes into frames, rejects those failing CheckApi and hands valid ones to
 * TcpDataBuffer in pooled entities. NitifyCall drops the connection's serial from the connection
 * and client queues.
 */
using System;
using torsaLin.Logs;
using TorsaLin.Core.Module;
using TorsaLin.Utilities;
using TorsaLin.Utilities.BaseSocket;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Queue;
using System.Threading;
using System.Net;

namespace TorsaLin.Core.Sockets
{
    [Serializable]
    public partial class ScmdListenHelper : ISocket
    {
        /// <summary>
        /// 监听服务的服务器对象
        /// </summary>
        protected TCPServerHelper _listenHandler;
        /// <summary>
        /// 监听服务的Ip地址
        /// </summary>
        protected IPAddress _ipAddress;

        /// <summary>
        /// 监听服务的监听端口
        /// </summary>
        protected int _port;



       private Thread SocketListenHadler;//监听处理线程
      


       public ManualResetEvent BlockHandler { get; set; }
       public bool Runenable { get; set; }//是否启用线程


       public ScmdListenHelper()  //构造函数
       {
           // BlockHandler starts unsignaled and stays so until StartListen has started the server,
           // so a wait on it blocks until then.
           if(BlockHandler==null)
               BlockHandler = new ManualResetEvent(false);
       }

       /// <summary>
        /// 初始化监听服务
        /// </summary>
        /// <param name="ipAddress">地址</param>
        /// <param name="port">端口</param>
        public void Init(IPAddress ipAddress, int port)
        {
            _ipAddress = ipAddress;
            _port = port;
        }

        /// <summary>
        /// 停止监听服务
        /// </summary>
        public virtual void Stop()
        {
            // Errors while stopping are logged with message and source instead of thrown, so the
            // loop in SocketFactory.Stop goes on to the next listener.
            try
            {
                if (_listenHandler != null)
                {

                    _listenHandler.Stop();
                }
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Error, "停止命令接受服务失败,失败原因:" + ex.Message + "," + ex.Source);

            }
        }

        public bool IsRunning { get; set; }

        /// <summary>
        /// 启动监听服务
        /// </summary>
        protected virtual void StartListen()
        {
            if (_listenHandler == null)
                _listenHandler = new TCPServerHelper(CoreConfig.Create().TcpPoolSize, 20480);

            _listenHandler.Init(CallBack, NitifyCall, 10485760);
            _listenHandler.Start(_ipAddress, _port);
            BlockHandler.Set();
        }

        /// <summary>
        /// 监听服务数据接受回调
        /// </summary>
        /// <param name="token">数据接受对象</param>
        protected virtual void CallBack(AsyncUserToken token)
        {
            // The token is pushed to TcpConnetionQueue on every callback, before any frame is
            // read.
            TcpConnetionQueue.Create().Push(token);
            while (true)
            {

                byte[] bytes = null;
                // The loop ends when GetFrame yields null, so one callback can forward several
                // frames. The read locks the queue object so it does not interleave with other
                // code locking the same queue.
                lock (token.DataQueue)
                {
                    bytes = token.DataQueue.GetFrame();
                }
                if (bytes == null)
                {
                    return;
                }

                if (!bytes.CheckApi())
                {
                    LogProvider.Create().Write(EventType.Error, string.Format("{0},终端互动协议数据校验不正确 {1} .", 1001, bytes.ToHex()));

                    // A frame failing CheckApi is logged in hex and skipped; the loop goes on with
                    // the next frame.
                    continue;
                }

                if(CoreConfig.Create().IsDebug)

                    LogProvider.Create().Write(EventType.Information, string.Format("接收数据:{0}", bytes.ToHex()));

               // The pooled entity carries the frame with the connection serial and socket handle,
               // so the consumer of TcpDataBuffer can tell which connection it came from.
               var tcpEntity = TcpBinaryEntityPool.Create().Pop();
               tcpEntity.Data = bytes;
               tcpEntity.Serial = token.Serial;
               tcpEntity.SocketHandler = token.Handler;
                TcpDataBuffer.Create().Push(tcpEntity);
            }
        }

        /// <summary>
        /// socket连接中断回调
        /// </summary>
        /// <param name="obj"></param>
        protected void NitifyCall(object obj)
        {
            // A non-int argument becomes serial 0, and removal from both queues is attempted with
            // that value.
            var serial = obj is int ? (int)obj : 0;
            TcpConnetionQueue.Create().Remove(serial);

            TcpClientQueue.Create().Remove(serial);
        }
    }
}
