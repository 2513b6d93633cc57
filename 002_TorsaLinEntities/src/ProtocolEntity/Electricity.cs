using System;
using System.Collections.Generic;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Entities.ProtocolEntity
{
    /// <summary> 充电桩下发充电电价 
    /// </summary>
    public class ElectricityPriceEntity : TerminalBaseProtocolEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ElectricityPriceEntity()
        {
            Afn = 0x30;
            List<Fn> F = new List<Fn>();
            F.Add(Fn.F4);
            Fns = F;
        }
        /// <summary> 版本标识
        /// </summary>
        private byte ver ;
        /// <summary> 版本标识
        /// </summary>
        public byte Ver
        {
            get { return ver; }
            set { ver = value; }
        }

        /// <summary> 命令序号
        /// </summary>
        private uint cmdSeq;
        /// <summary> 命令序号
        /// </summary>
        public uint CmdSeq
        {
            get { return cmdSeq; }
            set { cmdSeq = value; }
        }


        /// <summary> 控制类型
        /// </summary>
        private byte controlType;
        /// <summary> 控制类型
        /// </summary>
        public byte ControlType
        {
            get { return controlType; }
            set { controlType = value; }
        }

        /// <summary> 充电记录ID
        /// </summary>
        private byte[] chargeID;
        /// <summary> 充电记录ID
        /// </summary>
        public byte[] ChargeID
        {
            get { return chargeID; }
            set { chargeID = value; }
        }

        /// <summary> 充电枪号
        /// </summary>
        private byte chargingGunNumber;
        /// <summary> 充电枪号
        /// </summary>
        public byte ChargingGunNumber
        {
            get { return chargingGunNumber; }
            set { chargingGunNumber = value; }
        }

        /// <summary> 充电类型
        /// </summary>
        private byte chargingType;
        /// <summary> 充电类型
        /// </summary>
        public byte ChargingType
        {
            get { return chargingType; }
            set { chargingType = value; }
        }

        /// <summary> 充电价
        /// </summary>
        private ushort price;
        /// <summary> 充电价
        /// </summary>
        public ushort Price
        {
            get { return price; }
            set { price = value; }
        }

        /// <summary> 生效起始时间
        /// </summary>
        private DateTime effectiveStartTime;
        /// <summary> 生效起始时间
        /// </summary>
        public DateTime EffectiveStartTime
        {
            get { return effectiveStartTime; }
            set { effectiveStartTime = value; }
        }

        /// <summary> 生效结束时间
        /// </summary>
        private DateTime effectiveEndTime;
        /// <summary> 生效结束时间
        /// </summary>
        public DateTime EffectiveEndTime
        {
            get { return effectiveEndTime; }
            set { effectiveEndTime = value; }
        }

        /// <summary> 时段1充电价 
        /// </summary>
        private ushort rate1;
        /// <summary> 时段1充电价 
        /// </summary>
        public ushort Rate1
        {
            get { return rate1; }
            set { rate1 = value; }
        }

        /// <summary> 时段2充电价 
        /// </summary>
        private ushort rate2;
        /// <summary> 时段2充电价 
        /// </summary>
        public ushort Rate2
        {
            get { return rate2; }
            set { rate2 = value; }
        }

        /// <summary> 时段3充电价
        /// </summary>
        private ushort rate3;
        /// <summary> 时段3充电价
        /// </summary>
        public ushort Rate3
        {
            get { return rate3; }
            set { rate3 = value; }
        }

        /// <summary> 时段4充电价 
        /// </summary>
        private ushort rate4;
        /// <summary> 时段4充电价 
        /// </summary>
        public ushort Rate4
        {
            get { return rate4; }
            set { rate4 = value; }
        }

        /// <summary> 四个时段划分 
        /// </summary>
        private string rateTimePeriod;
        /// <summary> 四个时段划分 
        /// </summary>
        public string RateTimePeriod
        {
            get { return rateTimePeriod; }
            set { rateTimePeriod = value; }
        }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get 
            {
                return "充电桩,补电车,电价下发"; 
            }
        }
    }

    /// <summary> 电价下发回应
    /// </summary>
    public class ElectricityPriceEntityRes : TerminalBaseProtocolEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ElectricityPriceEntityRes()
        {
            Afn = 0x30;
        }

        /// <summary> 版本标识
        /// </summary>
        private byte ver;
        /// <summary> 版本标识
        /// </summary>
        public byte Ver
        {
            get { return ver; }
            set { ver = value; }
        }

        /// <summary> 命令序号
        /// </summary>
        private uint cmdSeq;
        /// <summary> 命令序号
        /// </summary>
        public uint CmdSeq
        {
            get { return cmdSeq; }
            set { cmdSeq = value; }
        }

        /// <summary> 控制类型
        /// </summary>
        private byte controlType;
        /// <summary> 控制类型
        /// </summary>
        public byte ControlType
        {
            get { return controlType; }
            set { controlType = value; }
        }

        /// <summary> 充电记录ID
        /// </summary>
        private byte[] chargeID;
        /// <summary> 充电记录ID
        /// </summary>
        public byte[] ChargeID
        {
            get { return chargeID; }
            set { chargeID = value; }
        }

        /// <summary> 充电枪号
        /// </summary>
        private byte chargingGunNumber;
        /// <summary> 充电枪号
        /// </summary>
        public byte ChargingGunNumber
        {
            get { return chargingGunNumber; }
            set { chargingGunNumber = value; }
        }

        /// <summary> 充电类型
        /// </summary>
        private byte chargingType;
        /// <summary> 充电类型
        /// </summary>
        public byte ChargingType
        {
            get { return chargingType; }
            set { chargingType = value; }
        }

        /// <summary> 执行结果
        /// </summary>
        private byte exceResult;
        /// <summary>  执行结果
        /// </summary>
        public byte ExceResult
        {
            get { return exceResult; }
            set { exceResult = value; }
        }

        /// <summary> 故障数量
        /// </summary>
        private ushort faultNumber;
        /// <summary> 故障数量
        /// </summary>
        public ushort FaultNumber
        {
            get { return faultNumber; }
            set { faultNumber = value; }
        }


        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {            
            get 
            {
                return "充电桩,补电车,电价下发回应";
            }
        }
    }
}
