/*
 * Models the platform's reply to a terminal's protocol version message, with both protocol fields
 * preset to three-byte defaults that callers may overwrite.
 */
using System;
using System.Threading.Tasks;using TorsaLin.Utilities.Forwarding.SydeDor;


namespace TorsaLin.Entities.Sydedor
{
    /// <summary>
    /// 平台应答终端发送的协议版本号信息
    /// </summary>
    public class ProtocolVersionResEntity : PT_BaseProtocolEntity
    {
        public ProtocolVersionResEntity()
        {
            CommanType = PT_CommandType.ProtocolVersionRes;
            // Each field gets its own new array, so changing one does not change the other.
            WirelessProtocol = new byte[] { 0x01, 0x01, 0x01 };
            CanProtocol = new byte[] { 0x01, 0x01, 0x01}; 
        }

        /// <summary>
        /// 本次序列的用户id
        /// </summary>
        public ushort UserID { get; set; }

        /// <summary>
        /// 命令序列号
        /// </summary>

        public ushort CommandSeq { get; set; }

        /// <summary>
        /// 无线通信协议
        /// </summary>
        public Byte[] WirelessProtocol { get; set; }

        /// <summary>
        /// CAN 总线协议

        /// </summary>

        public Byte[] CanProtocol { get; set; }

    }
}
