using System.Collections.Generic;
using TorsaLin.Utilities.Protocol;
using System.Net.Sockets;
using System.Net;

namespace TorsaLin.Utilities.Pool
{
    /// <summary>
    /// 待回收的UDP协议实体
    /// </summary>
   public class WaitUdpProcessEntity
    {
       /// <summary>
       /// socket实例
       /// </summary>
       public Socket Handler { get; set; }
       /// <summary>
       /// 客户端实例
       /// </summary>
       public EndPoint Point { get; set; }
       /// <summary>
       /// 协议实体
       /// </summary>
       public BaseUdpProtocolEntity ProtocolEntity { get; set; }
       /// <summary>
       /// 扩展字典
       /// </summary>
       public Dictionary<string, object> ContextDictionary { get; set; }
    }
}
