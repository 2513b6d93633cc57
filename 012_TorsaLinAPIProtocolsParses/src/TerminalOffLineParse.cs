/*
 * Reuses the terminal-online message layout for the offline notice, changing only the message id
 * and the summary. Because the class lists ITcpParse again, calls through that interface map to
 * the members declared here with new. Calls through a TerminalOnLineParse reference still reach
 * the base members.
 */
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Parses
{
    /// <summary>
    /// incom终端下线通知
    /// </summary>
    public class TerminalOffLineParse : TerminalOnLineParse, ITcpParse
    {
        /// <summary>
        /// 表示一个两字节无符号整数类型。
        /// </summary>
        public new ushort MSGSEQ { get { return 0xEAAC; } }

        private static string summary = "incom终端下线通知";
        /// <summary>
        /// 创建协议
        /// </summary>
        /// <param name="Entity">要创建协议的实体</param>
        /// <returns>报文</returns>
        public new byte[] Create(BaseTcpProtocolEntity Entity)
        {
            return base.Create(Entity);
        }
        /// <summary>
        /// 解析协议
        /// </summary>
        /// <param name="Message">收到的报文</param>
        /// <returns>解析出的协议实体</returns>
        public new BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            // Passes this class's MSGSEQ to the protected base overload, which sets it on the
            // result before the header is parsed.
            return Decompose(Message, MSGSEQ);
        }

        public new int Ver
        {
            get { return 0; }
        }

        public new string Summary
        {
            get { return summary; }
        }
    }
}
