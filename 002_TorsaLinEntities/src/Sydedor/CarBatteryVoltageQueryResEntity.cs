using System;
using TorsaLin.Utilities.Forwarding.SydeDor;

namespace TorsaLin.Entities.Sydedor
{
    /// <summary>
    /// 整车单体电池电压查询应答
    /// </summary>
    public class CarBatteryVoltageQueryResEntity: PT_BaseProtocolEntity
    {
        public CarBatteryVoltageQueryResEntity()
        {
            CommanType = PT_CommandType.CarBatteryVoltageQueryResFromServer;
        }

        /// <summary>
        /// 本次序列的用户id
        /// </summary>
        public ushort UserId { get; set; }

        /// <summary>
        /// 命令序列号
        /// </summary>
        public ushort OrderNumber { get; set; }

        /// <summary>
        /// 参数类型0，保留位
        /// </summary>
        public byte ParamaerType { get; set; }

        /// <summary>
        ///  电池编号（电池从1开始计数）
        /// </summary>
        public ushort Battery { get; set; }

        /// <summary>
        /// 箱体号(箱体从1 开始计数)
        /// </summary>
        public byte ParktetNo { get; set; }

        /// <summary>
        /// 总电压
        /// </summary>
        public Decimal[] Voltage { get; set; }
      
    }
}
