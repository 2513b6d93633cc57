/*
 * Contracts for one forwarding protocol. BJ_IParse converts a BJ_BaseProtocolEntity to bytes and
 * back. IConnectionV1 is a per-unit link that is initialized with an endpoint and Binding,
 * started, fed through Push and flushed by Send.
 */
using System;

using TorsaLin.Utilities.Forwarding.BeijingV2;

namespace TorsaLin.Utilities.Forwarding.Beijing
{
    public interface BJ_IParse
    {
        byte[] Create(BJ_BaseProtocolEntity entity);

        BJ_BaseProtocolEntity Resolve(byte[] message);
    }

    public interface IConnectionV1
    {
        /// <summary>
        /// These writable attempt and lock-time members exist only here, not in IConnectionV2.
        /// </summary>
        int ConnectCount { get; set; }

        DateTime LockTime { get; set; }

         uint TerminalCode { get; }

        Binding Binding { get; }

        void Init(System.Net.IPEndPoint point, Binding binding);

        void SetOnlineStatus(bool status);
        
        void StartConnect();

        void Push(BaseForwardEntity entity);

        void Send();
    }
}
