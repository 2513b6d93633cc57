/*
 * Bundles what one receive needs: a MemoryChunk buffer, the number of bytes received, the owning
 * pool, a remote endpoint for UDP, and a socket. The socket defaults to a new IPv4 UDP socket when
 * none was assigned.
 */
using TorsaLin.Utilities.BaseSocket;
using TorsaLin.Utilities.DataStructure;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Pool;
using System.Net;
using System.Net.Sockets;

namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    /// 对象池中被接收的SocketAsyncEventArgs套接字参数
    /// </summary>
    public class StateObject
    {
        /// <summary>
        /// 接收到的数据长度
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 客户端套接字
        /// </summary>
        public Socket Handler
        {
            get
            {
                // The socket is created lazily only if Handler was never set; assigning null
                // explicitly keeps it null instead of creating one.
                if (handler == null && !handlerAssigned)
                {
                    handler = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                }
                return handler;
            }
            set
            {
                handlerAssigned = true;
                handler = value;
            }
        }

        /// <summary>
        /// 当前对象所属的对象池
        /// </summary>
        public IPool Pool { get; protected set; }

        /// <summary>
        /// 从对象池中获取的一个buffer
        /// </summary>
        public MemoryChunk ReceiveBuffer { get; protected set; }

        /// <summary>
        /// 远程ip（UDP使用）
        /// </summary>
        public EndPoint Point = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);

        /// <summary>
        /// 客户端套接字，默认为UDP
        /// </summary>
        private Socket handler;

        /// <summary>
        /// 是否已通过Handler属性赋值
        /// </summary>
        private bool handlerAssigned;

        /// <summary>
        /// 构造函数
        /// </summary>
        public StateObject(MemoryChunk chunk, IPool pool = null)
        {
            ReceiveBuffer = chunk;

            // Pool is set only for a non-null argument, so an object built without a pool keeps
            // Pool null.
            if (pool != null)
            {
                this.Pool = pool;
            }
        }
    }
}
