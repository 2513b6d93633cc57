using System.Net;
using System.Net.Sockets;

namespace TorsaLin.Forward.Connection
{
    /// <summary>
    /// 实时数据发送
    /// </summary>
    public class RealRecord
    {   
        /// <summary>
        /// 假如是TCP需要一个Socket通道
        /// Socket通道暂不提供，未来如果增加转发通道的CLient的话，可以用这个作为标记
        /// </summary>
        private Socket _socketHandler;
        /// <summary>
        /// 目标客户终端
        /// </summary>
        private EndPoint _ep;
        /// <summary>
        /// 本次需要发送的数据
        /// 来至于客户端还是数据库的记录
        /// </summary>
        private byte[] _sendbuffer;
        /// <summary>
        /// 通讯协议
        /// </summary>
        private ProtocolType _protocolType;
        /// <summary>
        /// Socket通道
        /// </summary>
        public Socket SocketHandler { get => _socketHandler; set => _socketHandler = value; }
        /// <summary>
        /// 终结点
        /// </summary>
        public EndPoint EndPoint { get => _ep; set => _ep = value; }
        /// <summary>
        /// 发送数据
        /// </summary>
        public byte[] Sendbuffer { get => _sendbuffer; set => _sendbuffer = value; }
        /// <summary>
        /// 协议
        /// </summary>
        public ProtocolType ProtocolType { get => _protocolType; set => _protocolType = value; }
        
    }
}
