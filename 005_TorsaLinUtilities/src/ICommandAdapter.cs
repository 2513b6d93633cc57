/*
 * Routes protocol entities both ways: SendtoTerminal by client sequence and session, SendToClient
 * for a given TerminalEntity, and SendToSLClient for BaseCytatorProtocol responses.
 */
using TorsaLin.Utilities.Protocol;
using TorsaLin.CYTATOR.Entities;

namespace TorsaLin.Utilities
{
    public interface ICommandAdapter
    {
        /// <summary>
        /// 发送到终端
        /// </summary>
        /// <param name="protocolEntity"></param>
        void SendtoTerminal(TerminalBaseProtocolEntity protocolEntity, int clientSEQ, string sessionID);

        /// <summary>
        /// 发送到主程序
        /// </summary>
        /// <param name="protocolEntity"></param>
        /// <param name="client"></param>
        void SendToClient(TerminalBaseProtocolEntity protocolEntity, TerminalEntity client);

        void SendToSLClient(BaseCytatorProtocol commandResponseEntity, TerminalEntity terminal);
    }
}
