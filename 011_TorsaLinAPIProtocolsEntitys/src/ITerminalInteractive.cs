/*
 * A message sent on to a terminal: the terminal it names and the message sequence the answer is
 * matched against.
 */
namespace TorsaLin.API.Protocols.Entitys
{
    public interface ITerminalInteractive
    {
        /// <summary>
        /// 终端编号
        /// </summary>
        uint TerminalCode { get; }

        /// <summary>
        /// 消息编号
        /// </summary>
        ushort MSGSEQ { get; }
    }
}
