/*
 * Enterprise platform authentication message whose constructor fixes both the message type and the
 * command tag to 0x07. Its three TargetProperty fields declare a body of 40, 20 and 1 bytes, for
 * 61 bytes in total.
 */
namespace TorsaLin.Forward.Protocols.SH.Entities
{
    /// <summary>
    /// 企业平台认证消息类型
    /// </summary>
    public class EnterprisePlatformAuthentication : SHBaseForwardProtocol
    {
        public EnterprisePlatformAuthentication()
        {
            // A single constant feeds both MessageType and CmdTag, so the two values cannot drift
            // apart.
            const byte tag = 0x07;
            MessageType = tag;
            CmdUnit = new ForwardCmdUnit() { CmdTag = tag };
            Ver = 0.4;
            Summary = "企业平台认证消息";
        }

        /// <summary>
        /// 企业唯一ID
        /// </summary>
        [TargetProperty(Order = 1, Size = 40)]
        public byte[] UserID { get; set; }
        /// <summary>
        /// 认证密码
        /// </summary>
        [TargetProperty(Order = 2, Size = 20)]
        public byte[] Pwd { get; set; }
        /// <summary>
        /// 企业类型
        /// </summary>
        [TargetProperty(Order = 3, Size = 1)]
        public byte EnterpriseType { get; set; }
    }
}
