using System.Net;
using System.Net.Sockets;
using TorsaLin.Utilities.DataStructure;
using TorsaLin.Utilities.Pool;

namespace TorsaLin.Utilities.Communication
{
    /// <summary>
    /// 用于跟踪udp客户端连接和Socket收发操作。
    /// </summary>
    public class ReceiveUdpObject
    {
        /// <summary>
        /// 获取该Udp连接的Socket。
        /// </summary>
        private Socket SocketHandler { get; set; }

        /// <summary>
        /// 获取客户端的IP地址和端口号。
        /// </summary>
        public EndPoint EndPoint { get; set; }

        /// <summary>
        /// 获取或设置此连接在内存池的对象。
        /// </summary>
        public IPool Pool { get; protected set; }

        /// <summary>
        /// 大小
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 获取或接收数据的缓冲区
        /// </summary>
        public MemoryChunk ReceiveBuffer { get; protected set; }

        /// <summary>
        /// 创建对象时，初始化对象的接收缓冲区。
        /// </summary>
        /// <param name="chunk"><see cref="MemoryChunk"/>对象，该对象表示接收缓冲区。</param>
        /// <param name="pool"><see cref="IPool"/>对象，该对象表示ReceiveUdpObject对象的内存池属性。</param>
        public ReceiveUdpObject(MemoryChunk chunk, IPool pool = null)
        {
            this.ReceiveBuffer = chunk;
           
            if (pool != null)
            {
                this.Pool = pool;
            }
        }
    }
}
