/*
 * Holds one received byte buffer in a settable property with no checks.
 */
namespace TorsaLin.SyncStatus
{
    public class SyncReceivePoolEntity
    {

        private byte[] _Bytes;

        public byte[] Bytes
        {
            get { return _Bytes; }
            set { _Bytes = value; }
        }

    }
}
