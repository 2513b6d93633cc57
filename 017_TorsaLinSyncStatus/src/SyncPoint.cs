/*
 * 数据同步点：与一个对端数据组件（API服务、其它节点）的一条TCP连接，服务端模式或客户端模式。
 * RemotePoint 在构造时取自套接字，是 SyncPointManager.SyncPointReceives 的键。
 */
using System.Net.Sockets;

namespace TorsaLin.SyncStatus
{
    /// <summary>
    /// 数据同步点
    /// </summary>
    public class SyncPoint
    {
        public SyncPoint(Socket socket, string tagName, SyncPointType syncPointType, ConnectionModel connectionModel)
        {
            SocketHandler = socket;
            TagName = tagName;
            SyncPointType = syncPointType;
            ConnectionModel = connectionModel;
            CanUser = true;
            RemotePoint = socket.RemoteEndPoint.ToString();
        }

        /// <summary>
        /// 连接的套接字
        /// </summary>
        public Socket SocketHandler { get; private set; }

        /// <summary>
        /// 接收用的异步参数
        /// </summary>
        public SocketAsyncEventArgs SocketArgs { get; set; }

        /// <summary>
        /// 对端的标记名称（收到对端配置前为空）
        /// </summary>
        public string TagName { get; set; }

        /// <summary>
        /// 同步点类型
        /// </summary>
        public SyncPointType SyncPointType { get; set; }

        /// <summary>
        /// 连接模型
        /// </summary>
        public ConnectionModel ConnectionModel { get; private set; }

        /// <summary>
        /// 是否可用（断开后为false）
        /// </summary>
        public bool CanUser { get; set; }

        /// <summary>
        /// 远端地址
        /// </summary>
        public string RemotePoint { get; private set; }

        /// <summary>
        /// 对端的配置项
        /// </summary>
        public SyncStatusConfigItem CurrentItem { get; set; }
    }
}
