/*
 * Per-Afn message codec: Afn names the function class as a raw byte, Create builds bytes from a
 * TerminalBaseProtocolEntity, and Decompose rebuilds the entity from a buffer given with an
 * explicit length.
 */
namespace TorsaLin.Utilities.Protocol
{
    public interface ITerminalParse
    {
        /// <summary>
        /// AFN
        /// </summary>
        byte Afn { get; }

        /// <summary>
        /// 创建独特的报文
        /// </summary>
        /// <param name="entity"></param>
        byte[] Create(TerminalBaseProtocolEntity entity);

        /// <summary>
        /// 分析独特的报文
        /// </summary>
        /// <param name="message"></param>
        TerminalBaseProtocolEntity Decompose(byte[] message, int length);
    }
}
