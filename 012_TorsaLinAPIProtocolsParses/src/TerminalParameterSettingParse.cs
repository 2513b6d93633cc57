/*
 * Handles the terminal parameter setting message by reusing the layout of
 * TerminalParameterQueryResParse. Create passes straight through to the base, and Decompose calls
 * the base overload with false and a fresh TerminalParameterSetting, so the result has that type.
 */
namespace TorsaLin.API.Protocols.Parses
{
    using TorsaLin.API.Protocols.Entitys;
    using TorsaLin.Utilities.Protocol;

    public class TerminalParameterSettingParse : TerminalParameterQueryResParse, ITcpParse
    {
        /// <summary>
        /// The new modifier hides the base class field, so Summary returns this class's text.
        /// </summary>
        private static new string summary = "终端参数设置解析方法";

        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            return base.Create(Entity);
        }

        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            return this.Decompose(Message, false, new TerminalParameterSetting());
        }

        public ushort MSGSEQ
        {
            get
            {
                return 0x703;
            }
        }

        public string Summary
        {
            get
            {
                return summary;
            }
        }

        public int Ver
        {
            get
            {
                return 0;
            }
        }
    }
}
