using System;
using TorsaLin.Utilities.Forwarding.SydeDor;

namespace TorsaLin.Entities.Sydedor
{
    /// <summary>
    /// 整车状态参数查询应答
    /// </summary>
    public class CarDutyParametersResponseUpEntity : PT_BaseProtocolEntity
    {
        public CarDutyParametersResponseUpEntity()
        {
            CommanType = PT_CommandType.CarDutyParametersResponseUp;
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
        /// 车辆动力类型
        /// </summary>
        public byte CarPowerType { get; set; }

        /// <summary>
        /// 环境温度(单位开尔文K，偏移量273.15，比如环境温度26°C，终端传输值为26+273.15=299.15K
        /// </summary>
        public byte EnvironmentTem { get; set; }

        /// <summary>
        ///  整车车速(单位：km/h，精度：0.1)
        /// </summary>
        public double Speed { get; set; }

        /// <summary>
        /// 转向灯工作状态
        /// </summary>
        public byte TurnLightWorkingStatus { get; set; }

        /// <summary>
        /// ABS 工作状态
        /// </summary>
        public byte AbsWorkingStatus { get; set; }

        /// <summary>
        /// 空调工作状态
        /// </summary>
        public byte AirConditionWorkingStatus { get; set; }

        /// <summary>
        /// 车门状态
        /// </summary>
        public byte CarDoorStatus { get; set; }

        /// <summary>
        ///  动力系统状态
        /// </summary>
        public byte PowerSystemStatus { get; set; }

        /// <summary>
        /// 钥匙档位信息
        /// </summary>
        public byte KeyGearsInfo { get; set; }

        /// <summary>
        /// 辅助电源电压(单位：V，精度：0.1)
        /// </summary>
        public UInt16 AuxiliaryPowerSupplyVoltage { get; set; }


    }
}
