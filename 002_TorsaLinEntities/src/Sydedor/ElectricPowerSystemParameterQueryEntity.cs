/*
 * Models the drive motor system parameter query command; apart from the command type set at
 * construction it carries only a user id and a command sequence number.
 */
using TorsaLin.Utilities.Forwarding.SydeDor;

namespace TorsaLin.Entities.Sydedor
{
    /// <summary>
    /// 驱动电机系统参数查询命令
    /// </summary>
    public class ElectricPowerSystemParameterQueryEntity : PT_BaseProtocolEntity
    {
        public ElectricPowerSystemParameterQueryEntity()
        {
            CommanType = PT_CommandType.ElectricPowerSystemParameterQuery;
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
