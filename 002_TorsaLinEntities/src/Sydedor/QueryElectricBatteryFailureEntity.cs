/*
 * Models the query command for battery failure status, holding a user id and a command sequence
 * number named CommandSeq.
 */
using TorsaLin.Utilities.Forwarding.SydeDor;

namespace TorsaLin.Entities.Sydedor
{
    public class QueryElectricBatteryFailureEntity : PT_BaseProtocolEntity
    {
        public QueryElectricBatteryFailureEntity()
        {
            // Tagged with its command type at construction.
            CommanType = PT_CommandType.QueryElectricBatteryFailureStatus;
        }


        /// <summary>
        /// 本次序列的用户id
        /// </summary>
        public ushort UserId { get; set; }

        /// <summary>
        /// 命令序列号
        /// </summary>

        public ushort CommandSeq { get; set; }

    }
}
