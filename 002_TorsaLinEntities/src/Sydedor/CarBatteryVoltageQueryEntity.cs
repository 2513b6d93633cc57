/*
 * Holds the fields of a car battery voltage parameter query as a PT_BaseProtocolEntity whose
 * command type is set by the constructor. Every property is a plain get/set over its backing
 * field, with no range or format checks, so callers fill the fields one by one.
 */
using TorsaLin.Utilities.Forwarding.SydeDor;

namespace TorsaLin.Entities.Sydedor
{
    /// <summary>
    /// 车辆蓄电池电压参数查询
    /// </summary>
    public class CarBatteryVoltageQueryEntity : PT_BaseProtocolEntity
    {
        #region 构造函数
        public CarBatteryVoltageQueryEntity()
        {
            // Sets the command type on every new instance; the four fields below are left at zero
            // until assigned.
            this.CommanType = PT_CommandType.carBatteryVoltageQuery;
        }
        #endregion

        #region Fields
        private ushort userId;
        private ushort orderNumber;
        /// <summary>
        /// Accepts any byte value; the documented codes 05 and 0B are not enforced here.
        /// </summary>
        private byte paramaerType;
        private byte packetNo;
        #endregion

        #region Property
        /// <summary>
        /// 用户ID  平台统一用户ID编码，2字节
        /// </summary>
        public ushort UserId { get { return userId; } set { userId = value; } }
        /// <summary>
        /// 联系单号  唯一，2字节，
        /// </summary>
        public ushort OrderNumber { get { return orderNumber; } set { orderNumber = value; } }

        /// <summary>
        /// 参数类型
        /// 05:报警参数查询（终端发起）
        /// 0B:车辆蓄电池电压主动上报参数查询
        /// 其它：预留
        /// </summary>
        public byte ParamaerType { get { return paramaerType; } set { paramaerType = value; } }
        /// <summary>
        /// 分包号(03H) 1字节
        /// </summary>
        public byte PacketNo { get { return packetNo; } set { packetNo = value; } }
        #endregion
    }
}
