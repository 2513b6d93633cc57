/*
 * Holds a byte array together with a separately set count of how many of its bytes count as used.
 */
namespace TorsaLin.Core
{
    public class BuffRecord
    {
        private byte[] bytes;

        private int length;

        public byte[] Bytes
        {
            get { return bytes; }
            set { bytes = value; }
        }

        public int Length
        {
            get { return length; }
            set { length = value; }
        }
    }
}
