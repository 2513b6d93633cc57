/*
 * Models the vehicle information query command, which carries nothing beyond the sequence's user
 * id and command sequence number.
 */
using TorsaLin.Utilities.Forwarding.SydeDor;

namespace TorsaLin.Entities.Sydedor
{
    //车辆信息查询命令
    public class CCarInfoParameterQueryEntity : PT_BaseProtocolEntity
    {
        public CCarInfoParameterQueryEntity()
        {
            // Set here so every new instance already has its command type.
            CommanType = PT_CommandType.CarInfoParameterQuery;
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
