/*
 * Holds a responsed message as a PT_BaseProtocolEntity carrying user id, order number and command
 * sequence as ushort values plus a one-byte ReSeq; each property is plain get/set.
 */
using TorsaLin.Utilities.Forwarding.SydeDor;

namespace TorsaLin.Entities.Sydedor
{
    public class ResponsedEntity : PT_BaseProtocolEntity
    {
        #region Fields
        private ushort userId;
        private ushort orderNumber;
        private ushort commandSeq;
        private byte reSeq;
        #endregion

        #region Property
        public ushort UserId { get { return userId; } set { userId = value; } }
        public ushort OrderNumber { get { return orderNumber; } set { orderNumber = value; } }
        public ushort CommandSeq { get { return commandSeq; } set { commandSeq = value; } }
        public byte ReSeq { get { return reSeq; } set { reSeq = value; } }
        #endregion

        public ResponsedEntity()
        {
            // Sets the command type once per instance; the four fields start at zero.
            this.CommanType = PT_CommandType.responsed;
        }
    }
}
