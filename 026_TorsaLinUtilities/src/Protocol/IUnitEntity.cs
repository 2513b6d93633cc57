namespace TorsaLin.Utilities.Protocol
{
    /// <summary>
    /// AFN Function Unit Entity interface IUnitEntity
    /// </summary>
    public interface IUnitEntity
    {
        /// <summary>
        /// Gets UDP AFN 
        /// </summary>
        byte AFN { get; set; }

        /// <summary>
        ///  Gets UDP FN
        /// </summary>
        ushort FN { get; set; }

        /// <summary>
        /// Gets APP VER
        /// </summary>
        int Ver { get; }
    }
}
