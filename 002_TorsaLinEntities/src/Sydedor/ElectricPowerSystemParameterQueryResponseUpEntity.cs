using System;
using TorsaLin.Utilities.Forwarding.SydeDor;

namespace TorsaLin.Entities.Sydedor
{
    /// <summary>
    /// 驱动电机系统参数查询应答
    /// </summary>
    public class ElectricPowerSystemParameterQueryResponseUpEntity : PT_BaseProtocolEntity
    {
        public ElectricPowerSystemParameterQueryResponseUpEntity()
        {
            CommanType = PT_CommandType.ElectricPowerSystemParameterQueryResponseUp;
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
        /// 动力系统功率(kw额定功率，精度：0.1)
        /// </summary>
        public UInt16 MotorPower { get; set; }

        /// <summary>
        /// 加速踏板状态
        /// </summary>
        public byte SpeedUpStatus { get; set; }

        /// <summary>
        /// 加速踏板位置（加速行程）
        /// </summary>
        public byte SpeedUpStatusMileage { get; set; }

        /// <summary>
        /// 加速踏板位置（加力）
        /// </summary>
        public byte SpeedUpStatusForce { get; set; }

        /// <summary>
        /// 制动踏板状态
        /// </summary>
        public byte BrakeStatus { get; set; }

        /// <summary>
        /// 驻车信号状态
        /// </summary>
        public byte ParkBrakeStatus { get; set; }

        /// <summary>
        /// 高压继电器状态
        /// </summary>
        public byte RelayStatus { get; set; }

        /// <summary>
        /// Can线信号
        /// </summary>
        public byte LineSignal { get; set; }

        /// <summary>
        /// 电机温度信号
        /// </summary>
        public byte ElectricalTemSignal { get; set; }

        /// <summary>
        /// 电机转速(单位：rpm，精度：0.1)

        /// </summary>
        public UInt16 ElectricalRotateSpeed { get; set; }


        /// <summary>
        /// 电机扭矩(单位：N.m，精度：0.1)

        /// </summary>
        public UInt16 ElectricalTorque { get; set; }


        /// <summary>
        /// 电机输入电压(单位：V，精度：0.1)

        /// </summary>
        public UInt16 ElectricalInputVoltage { get; set; }


        /// <summary>
        /// 电机直流母线输入电流(单位：A，精度：0.1)

        /// </summary>
        public UInt16 ElectricalDirectCurrent { get; set; }


        /// <summary>
        /// 驱动电机系统温度信号
        /// </summary>
        public byte ElectricalDriveTemSignal { get; set; }

        /// <summary>
        /// 动力电池电压(单位：V，精度：0.1)

        /// </summary>
        public UInt16 PowerBatteryVoltage { get; set; }


        /// <summary>
        /// 单体电池最高电压(单位：V，精度：0.001)

        /// </summary>
        public UInt16 CellBatteryMaxVoltage { get; set; }


        /// <summary>
        /// 单体电池最高电压电池序号
        /// </summary>
        public UInt16 CellBatteryMaxVoltageNumber { get; set; }


        /// <summary>
        /// 单体电池最低电压(单位：V，精度：0.001)

        /// </summary>
        public UInt16 CellBatteryMinVoltage { get; set; }


        /// <summary>
        /// 单体电池最低电压电池序号
        /// </summary>
        public UInt16 CellBatteryMinVoltageNumber { get; set; }




        /// <summary>
        /// SOC值
        /// </summary>
        public byte Soc { get; set; }

        /// <summary>
        /// 电池最高工作温度
        /// </summary>
        public byte PowerBatterysMaxWorkingTem { get; set; }

        /// <summary>
        /// 电池最高工作箱体号
        /// </summary>
        public UInt16 PowerBatterysMaxWorkingTemNumber { get; set; }


        /// <summary>
        /// 电池最低工作温度
        /// </summary>
        public byte PowerBatterysMinWorkingTem { get; set; }


        /// <summary>
        /// 电池最低工作箱体号
        /// </summary>
        public UInt16 PowerBatterysMinWorkingTemNumber { get; set; }



        /// <summary>
        /// 动力电池电流(单位：A，精度：0.1)

        /// </summary>
        public UInt16 PowerBatteryCurrent { get; set; }

        /// <summary>
        /// 电池功率(kw，精度：0.1)
        /// </summary>
        public UInt16 PowerBatteryPower { get; set; }

        /// <summary>
        /// 电池箱平均温度
        /// </summary>
        public byte BatteryWorkingTem { get; set; }

        /// <summary>
        /// 电池箱内继电器状态
        /// </summary>
        public byte BatteryRelayStatus { get; set; }

    }
}
