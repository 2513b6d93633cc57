/*
 * V2 counterpart: BJV2_IParse converts BJV2_BaseProtocolEntity objects to bytes and back, and
 * IConnectionV2 has IConnectionV1's members except ConnectCount and LockTime.
 */
namespace TorsaLin.Utilities.Forwarding.BeijingV2
{
    public interface BJV2_IParse
    {
        byte[] Create(BJV2_BaseProtocolEntity entity);
        BJV2_BaseProtocolEntity Resolve(byte[] message);

    }

    public interface IConnectionV2
    {
        uint TerminalCode { get; }

        Binding Binding { get; }

        void Init(System.Net.IPEndPoint point, Binding binding);

        void SetOnlineStatus(bool status);

        void StartConnect();

        void Push(BaseForwardEntity entity);

        void Send();
    }
}
