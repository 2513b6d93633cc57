using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities.Queue;
using System.Net.Sockets;

namespace TorsaLin.Utilities.Pool
{
    /// <summary>
    /// TCP处理实体类
    /// </summary>
   public class WaitTcpProcessEntity
    {
       /// <summary>
       /// 连接线程顺序
       /// </summary>
       public int Serial { get; set; }
       /// <summary>
       /// 协议内容
       /// </summary>
       public BaseTcpProtocolEntity ProtocolEntity { get; set; }
       /// <summary>
       /// 原生socket
       /// </summary>
       public Socket SocketHandler { get; set; }

       #region IOCP独占
       /// <summary>
       /// 用户标识token
       /// </summary>
       public object UserToKen { set; get; }
       #endregion
    }
}
