/*
 * Holds one received UDP datagram between the receive handler and the parse loop. It carries the
 * sender endpoint, the byte count, a socket, the owning pool and its own copy of the payload.
 */
using System.Net;
using System.Net.Sockets;
using TorsaLin.Utilities.Pool;

namespace TorsaLin.Forward.InAccess
{
    public class FrameStateObject
    {
        public EndPoint Point { get => point; set => point = value; }
        private EndPoint point = new IPEndPoint(IPAddress.Any, 0);

        public int Length { get => length; set => length = value; }
        private int length;

        public Socket Handler { get => handler; set => handler = value; }
        private Socket handler = new Socket(SocketType.Dgram, ProtocolType.Udp);

        /// <summary>
        /// The setter is internal, so only code in this assembly sets the pool the object returns
        /// to. When Pool is null, the parse loop does not recycle the object.
        /// </summary>
        public IPool Pool { get => pool; internal set => pool = value; }
        private IPool pool;

        public byte[] FrameBuffer { get => frameBuffer; set => frameBuffer = value; }
        private byte[] frameBuffer;
    }
}
