/*
 * The other half of ScmdListenHelper: Start runs StartListen on the listen thread and returns once
 * that thread has set BlockHandler, i.e. once the listener is up (or its start has failed and been
 * logged).
 */
using System;
using System.Threading;
using torsaLin.Logs;

namespace TorsaLin.Core.Sockets
{
    public partial class ScmdListenHelper
    {
        /// <summary>
        /// 启动监听服务
        /// </summary>
        public void Start()
        {
            Runenable = true;
            IsRunning = true;
            BlockHandler.Reset();
            SocketListenHadler = new Thread(ListenWork) { IsBackground = true, Name = GetType().Name + " " + _port };
            SocketListenHadler.Start();
            BlockHandler.WaitOne();
        }

        /// <summary>
        /// 监听处理线程
        /// </summary>
        private void ListenWork()
        {
            try
            {
                StartListen();
            }
            catch (Exception ex)
            {
                IsRunning = false;
                LogProvider.Create().Write(EventType.Error, "启动监听服务失败,端口:" + _port + "," + ex);
                BlockHandler.Set();
            }
        }
    }
}
