/*
 * Keeps every connection in ConnectionDictionary alive from one background loop. Every five
 * seconds it sends heartbeats on connected sockets. For broken or missing sockets it reconnects
 * client-mode targets with a backoff and closes the rest.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using TorsaLin.Utilities;
using torsaLin.Logs;
using System.Threading;
namespace TorsaLin.Forward.Connection
{
    /// <summary>
    /// 最终目标连接管理器
    /// </summary>
    public class TargetManager
    {
        static readonly TargetManager instance = new TargetManager();

        private ConcurrentDictionary<string, ITargetConnection> connectionDictionary = new ConcurrentDictionary<string, ITargetConnection>();
        /// <summary>
        /// 节点信息
        /// </summary>
        public ConcurrentDictionary<string, ITargetConnection> ConnectionDictionary { get { return connectionDictionary; } }

        protected TargetManager()
        {
            #region  检查客户端连接
            //创建客户端线程服务管理器状态线程
            TaskEx newConnected = new TaskEx(CycleCheckConnection);
            newConnected.StartTime = DateTime.Now;
            newConnected.AutoReRun = true;
            newConnected.ThreadName = "第三方目标平台,连接检查心跳发送线程";
            // Started from the constructor, so the first access to Instance starts checking the
            // dictionary.
            newConnected.Start();
            ThreadManager.Instance.Add(newConnected);
            #endregion
        }

        public static TargetManager Instance
        {
            get { return instance; }
            
        }
        /// <summary>
        /// 循环处理连接
        /// </summary>
        protected void CycleCheckConnection()
        {
            // Never returns; each pass is followed by a 5 s pause.
            while (true)
            {
                CheckConnection();
                Thread.Sleep(5000);
            }
        }
        public void CheckConnection()
        {
            // Iterates a snapshot, so connections added or removed during a pass do not disturb
            // it.
            var array = ConnectionDictionary.ToArray();
            foreach (var conn in array)
            {
                if (conn.Value.Socket != null)
                {
                    if (conn.Value.Socket.Connected)
                    {
                        //Socket 是有状态的,如果服务端或客户端主动退出或产生异常,那么当前连接立即关闭

                        try
                        {
                            // LastHeartbeatTime holds the next send time here. After each
                            // heartbeat it is set 5.01 s ahead, so heartbeats go out roughly every
                            // five seconds.
                            if (conn.Value.LastHeartbeatTime < DateTime.Now)
                            {
                                // Sends synchronously. A null GetHeartbeat or a failed send throws
                                // into the catch.
                                conn.Value.Socket.Send(conn.Value.GetHeartbeat());
                                //下次发送心跳包的时间...
                                conn.Value.LastHeartbeatTime = DateTime.Now.AddSeconds(5.01);
                            }
                        }catch(Exception ex)
                        {
                            LogProvider.Create().Write(EventType.WARN, String.Format("向节点:{0},发送心跳连接检查数据时出现问题:{1}", conn.Value.TargetEndPoint, ex));
                            // A failed heartbeat resets the retry count and backdates NextConnTime
                            // by 0.6 s, so the reconnect check just below acts in this same pass.
                            conn.Value.ReConnected = 0;
                            conn.Value.NextConnTime = DateTime.Now.AddMinutes(-0.01);
                            NextConnTimeCheck(conn.Value);
                        }
                    }
                    else
                    {
                        NextConnTimeCheck(conn.Value);
                    }
                }
                else
                {
                    NextConnTimeCheck(conn.Value);
                }
            }
        }


        /// <summary>
        /// 当前连接已经断开时,判断是否需要重连
        /// </summary>
        /// <param name="targetConn"></param>
        protected void NextConnTimeCheck(ITargetConnection targetConn)
        {
            //如果当前远程连接连接中断了,并且终断时间已到...那么试着重连服务端
            if (targetConn.NextConnTime < DateTime.Now)
            {
                //连接时间
                targetConn.NextConnTime = DateTime.Now.AddSeconds(5.01);
                //只有客户端才执行重连操作
                if (targetConn.ConnModel == TargetConnModel.Client)
                {

                    
                 
                    //客户端重新连接 5次后.一段时间内不在连接
                    if (targetConn.ClientConn())
                    {
                        // Only ClientConn's return decides success. Its connect blocks, so a slow
                        // target delays the rest of this pass.
                        targetConn.ReConnected = 0;
                    }
                    else
                    {
                        targetConn.ReConnected = targetConn.ReConnected + 1;
                        // Every attempt already pushed the next one 5.01 s out. Example:
                        // consecutive failures raise ReConnected to 1, 2, and so on. The sixth
                        // makes it 6, which is over 5, so the next try waits 30.1 minutes. Every
                        // later failure does the same until a connect succeeds and resets the
                        // count.
                        if (targetConn.ReConnected > 5)
                        {
                            targetConn.NextConnTime = DateTime.Now.AddMinutes(30.1);
                        }
                    }
                }
                else
                {
                    // Non-client connections are never redialled; once their wait expires they are
                    // closed.
                    targetConn.Close();
                }
            }
        }
    }
}
