namespace TorsaLin.Utilities.Protocol
{
    using System;

    public interface ITcpParse
    {
        /// <summary>
        /// 指令码报文
        /// </summary>
        ushort MSGSEQ { get; }

        /// <summary>
        /// Protocol Version
        /// </summary>
        int Ver { get; }

        /// <summary>
        /// Summary
        /// </summary>
        string Summary { get; }

        /// <summary>
        /// Create
        /// </summary>
        /// <param name="Entity">Entity</param>
        /// <returns>byte[]</returns>
        byte[] Create(BaseTcpProtocolEntity Entity);

        /// <summary>
        /// Decompose
        /// </summary>
        /// <param name="Message">Message</param>
        /// <returns>Entity</returns>
        BaseTcpProtocolEntity Decompose(byte[] Message);
    }
}
