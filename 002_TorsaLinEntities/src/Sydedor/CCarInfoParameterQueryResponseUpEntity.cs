using System;
using TorsaLin.Utilities.Forwarding.SydeDor;

namespace TorsaLin.Entities.Sydedor
{
    //车辆信息查询结果
    public class CCarInfoParameterQueryResponseUpEntity : PT_BaseProtocolEntity
    {
        public CCarInfoParameterQueryResponseUpEntity()
        {
            CommanType = PT_CommandType.CarInfoParameterQueryResponseUp;
            //初始值:VIN 码用0xFF进行填充
            VehicleTerminalNumber = UInt32.MaxValue;
            //初始值:传感器用0xFF进行填充

            MeterEquipmentNumber = UInt32.MaxValue;

            BatteryNumber = 0;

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
        /// 车牌号(自编号) 长度：20 字节ASCII 码
        /// </summary>
        public String LicenseNumber { get; set; }


        /// <summary>
        /// 电池数量
        /// </summary>
        public byte BatteryNumber { get; set; }

        /// <summary>
        /// 电池ID
        /// </summary>
        public UInt64[] BatteryId { get; set; }

        public byte BatteryEndId
        {
            get
            {
              return 0xF0;
            }
        }

        /// <summary>
        /// 车载终端号(硬件序列号)
        /// </summary>
        public UInt64 VehicleTerminalNumber { get; set; }

        /// <summary>
        /// 车载仪表设备号(硬件序列号)
        /// </summary>
        public UInt64 MeterEquipmentNumber { get; set; }


    }
}
