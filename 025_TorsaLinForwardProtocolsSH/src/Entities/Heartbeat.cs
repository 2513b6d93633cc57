/*
 * Defines the heartbeat message, type 0x06, which declares no body fields and, among the messages
 * here, is the only one that sets EncryptionMode, to 0x00.
 */
namespace TorsaLin.Forward.Protocols.SH.Entities
{
    using DBEntity;

    /// <summary>
    /// 心跳
    /// </summary>
    public class Heartbeat : SHBaseForwardProtocol
    {
        /// <summary>
        /// 初始化<see cref="Heartbeat"/>类的新实例。
        /// </summary>
        public Heartbeat()
        {
            byte msgType = 0x06;

            this.MessageType = msgType;

            this.CmdUnit = new ForwardCmdUnit { CmdTag = msgType };

            this.Ver = 0.4;
            this.Summary = "心跳";
            this.EncryptionMode = 0x00;
        }
    }
}
