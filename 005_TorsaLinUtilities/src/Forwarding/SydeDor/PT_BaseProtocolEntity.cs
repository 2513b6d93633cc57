/*
 * Carries a frame's fixed header bytes and version, plus a settable sequence number, command type
 * and VIN; Header returns a new array on each read.
 */
namespace TorsaLin.Utilities.Forwarding.SydeDor
{
    public class PT_BaseProtocolEntity
    {
        public byte[] Header
        {
            get
            {
                return new byte[] { 0xfa, 0xf5 };
            }
         }
        public byte Version
        {
            get
            {
                return 0x20;
            }
        }
        public byte Seq { get; set; }

        public PT_CommandType CommanType { get; set; }
        public string VINNo { get; set; }
    }
}
