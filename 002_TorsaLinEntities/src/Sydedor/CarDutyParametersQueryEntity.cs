/*
 * Models the whole-vehicle status parameter query command, holding only a user id and a command
 * sequence number.
 */
using TorsaLin.Utilities.Forwarding.SydeDor;

namespace TorsaLin.Entities.Sydedor
{
    /// <summary>
    /// 整车状态参数查询命令
    /// </summary>
    public class CarDutyParametersQueryEntity : PT_BaseProtocolEntity
    {
        public CarDutyParametersQueryEntity()
        {
            // Every new instance is tagged with its command type at construction.
            CommanType = PT_CommandType.CarDutyParametersQuery;
        }

        /// <summary>
        /// 本次序列的用户id
        /// </summary>
        public ushort UserId { get; set; }

        /// <summary>
        /// 命令序列号
        /// </summary>
        public ushort OrderNumber { get; set; }
    }
}
