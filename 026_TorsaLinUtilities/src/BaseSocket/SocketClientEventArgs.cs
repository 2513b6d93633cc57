/*
 * Holds the bytes, event mode, error kind and remote endpoint of one socket client event.
 */
using System.Net;

namespace TorsaLin.Utilities.BaseSocket
{
    public class SocketClientEventArgs
    {
        public  byte[] Message { get; set;}
        public EventMode EventMode { get; set; }
        public EventError EventError { get; set; }
        public EndPoint EndPoint { get; set; }

    }
}
