namespace TorsaLin.Utilities.Protocol
{
    /// <summary>
    /// UdpProtocol Parse interface IUdpParse
    /// </summary>
    public interface IUdpParse
    {
        /// <summary>
        /// Gets the AFN code
        /// </summary>
        AFN afn { get; }

        /// <summary>
        /// To create the UDP command that is the specified AFN code.
        /// </summary>
        /// <param name="entity">Entity</param>
        /// <returns>Return a byte array</returns>
        byte[] Create(BaseUdpProtocolEntity entity);

        /// <summary>
        ///  To analysis the UDP command that is the specified AFN code.
        /// </summary>
        /// <param name="message">UDP command</param>
        /// <returns>Return the Entity </returns>
        BaseUdpProtocolEntity Decompose(byte[] message);
    }
}
