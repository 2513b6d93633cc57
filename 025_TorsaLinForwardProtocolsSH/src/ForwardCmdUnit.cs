/*
 * 命令单元：报文头中紧跟起始符 ## 的两个字节，命令标识与应答标志。
 */
namespace TorsaLin.Forward.Protocols.SH
{
    /// <summary>
    /// 命令单元
    /// </summary>
    public class ForwardCmdUnit
    {
        /// <summary>
        /// 命令标识
        /// </summary>
        public byte CmdTag { get; set; }

        /// <summary>
        /// 应答标志
        /// </summary>
        public byte RetTag { get; set; }

        /// <summary>
        /// 命令单元的两个字节：命令标识,应答标志
        /// </summary>
        public byte[] GetBuffer()
        {
            return new[] { CmdTag, RetTag };
        }
    }
}
