/*
 * Connection to one platform, identified by PlatFormId, that carries many units. Bindings are
 * added, checked and removed by terminal code; Start uses an endpoint, Push accepts data and Send
 * transmits it.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;

namespace TorsaLin.Utilities.Forwarding.Sydedor
{
    public interface IConnection
    {
        void Add(Binding pt);

        int PlatFormId { get; set; }

        void RemoveAt(uint terminalcode);

        bool IsExists(uint terminalCode);

        void Start(IPEndPoint point);

        void Push(BaseForwardEntity entity);

        void Send();
    }
}
