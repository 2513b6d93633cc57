/*
 * Carries to OnClientClosed handlers the remote endpoint of a client connection that the server
 * has just closed.
 */
using System;
using System.Net;

namespace TorsaLin.Utilities.BaseSocket
{
    public class TCPAsyncServerCloseConnEventArgs:EventArgs
    {
        public TCPAsyncServerCloseConnEventArgs(EndPoint ep)
        {
            ClosedEndPoint = ep;
        }

        private EndPoint endPoint;

        public EndPoint ClosedEndPoint { get => endPoint; protected set => endPoint = value; }
    }
}
