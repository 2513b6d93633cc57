namespace TorsaLin.Utilities.Protocol
{
    /// <summary>
    /// AFN Function Unit method interface IUnitMethod 
    /// </summary>
    public interface IUnitMethod
    {
        /// <summary>
        /// Gets the AFN
        /// </summary>
        byte AFN { get; }

        /// <summary>
        ///  Gets the FN
        /// </summary>
        ushort FN { get; }

        /// <summary>
        /// Gets the protocol version
        /// </summary>
        int Ver { get; }

        /// <summary>
        ///  Gets the summary information
        /// </summary>
        string Summary { get; }

        /// <summary>
        /// To create the UDP command.
        /// </summary>
        /// <param name="entity">Entity</param>
        /// <returns>Return a byte array</returns>
        byte[] GetBuffer(IUnitEntity entity);

        /// <summary>
        ///  To analysis the UDP command.
        /// </summary>
        /// <param name="buff">UDP command</param>
        /// <param name="offset">Offset</param>
        /// <param name="surplusDataLength">Data Length</param>
        /// <param name="entity">Entity</param>
        /// <returns>Return the AFN Function Unit Entity interface IUnitEntity</returns>
        IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null);
    }
}
