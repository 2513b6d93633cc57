namespace TorsaLin.Utilities.Protocol
{
    /// <summary>
    /// 通信转换接口 ITranslation
    /// </summary>
    public interface ITranslation
    {
        /// <summary>
        /// 通过InCom协议对象获取终端协议对象
        /// </summary>
        /// <param name="torsalinAPiProtocol">InCom协议对象</param>
        /// <returns>终端协议对象</returns>
        BaseUdpProtocolEntity GetTerminalEntity(BaseTcpProtocolEntity torsalinAPiProtocol);

        /// <summary>
        /// 通过终端协议对象获取InCom协议对象
        /// </summary>
        /// <param name="terminalEntity">终端协议对象</param>
        /// <param name="torsalinAPiProtocol">InCom协议对象</param>
        /// <returns>InCom协议对象</returns>
        BaseTcpProtocolEntity GetTorsaLinAPIEntity(BaseUdpProtocolEntity terminalEntity, BaseTcpProtocolEntity torsalinAPiProtocol = null);

        /// <summary>
        /// 指令码报文
        /// </summary>
        ushort MSGSEQ { get; }

        /// <summary>
        /// AFN
        /// </summary>
        byte Afn { get; }

        /// <summary>
        /// Protocol Version
        /// </summary>
        int Ver { get; }

        /// <summary>
        /// Summay information
        /// </summary>
        string Summary { get; }
    }
}
