namespace TorsaLin.Utilities.Protocol
{
    /// <summary>
    /// 协议接口
    /// </summary>
    public interface ITcpParse
    {
        /// <summary>
        /// 消息SEQ
        /// </summary>
        ushort MSGSEQ { get; }

        /// <summary>
        /// 版本
        /// </summary>
        int Ver { get; }

        /// <summary>
        /// 概述
        /// </summary>
        string Summary { get; }

        /// <summary>
        /// 创建协议
        /// </summary>
        /// <param name="Entity">实体</param>
        /// <returns>字节数组</returns>
        byte[] Create(BaseTcpProtocolEntity Entity);

        /// <summary>
        /// 分解协议
        /// </summary>
        /// <param name="Message">传入的字节数组</param>
        /// <returns>实体</returns>
        BaseTcpProtocolEntity Decompose(byte[] Message);

    }
}
