/*
 * Contract for a TCP message handler keyed by MSGSEQ, given protocol and plugin helpers and
 * invoked through DoWork for each waiting entity.
 */
namespace TorsaLin.Utilities
{
    public interface ITcpLogic
    {
        ushort MSGSEQ { get; }

        void DoWork(Pool.WaitTcpProcessEntity entity);

        Protocol.IBaseUdpProtocolEntityMethod UdpProtocolEntityMethod { get; set; }


        Protocol.IPluginRefrectionManager PluginRefrectionManager { get; set; }

        int Ver { get; }

        string Summary { get; }
    }
}
