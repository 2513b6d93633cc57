/*
 * Defines two real-time report units, vehicle status and drive motor data, each a BaseRealUnit
 * subclass that stamps its own information type and caption in its constructor. InfoTag is 0x05
 * for CarStatus and 0x04 for QuDongJiData; both values, like Summary, can only be set inside the
 * assembly, so outside code reads them as fixed. Field order and byte width of each unit come from
 * the TargetProperty Order and Size values, with InfoTag at Order 1 in both.
 */
namespace TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport
{
    using System;

    using DBEntity;

    /// <summary>
    /// 车辆状态
    /// </summary>
    public class CarStatus : BaseRealUnit
    {
        /// <summary>
        /// 信息类型
        /// </summary>
        private byte infoTag;

        /// <summary>
        /// 加速踏板行程
        /// </summary>
        private byte jiaSuTaBanXingCheng;

        /// <summary>
        /// 制动踏板状态
        /// </summary>
        private byte zhiDongTaBanStatus;

        /// <summary>
        /// 动力系统就绪
        /// </summary>
        private byte dongLiXiTongJiuXu;

        /// <summary>
        /// 紧急下电请求
        /// </summary>
        private byte jingJiXiaDianRequest;

        /// <summary>
        /// 车辆当前状态
        /// </summary>
        private byte carCurrentStatus;

        /// <summary>
        /// 消息概要
        /// </summary>
        private string summary;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CarStatus()
        {
            // The abstract base declares InfoTag and Summary without storage, so this class keeps
            // its own backing fields and fills them here. CarStatus then declares six one-byte
            // fields at Orders 1 to 6, a 6-byte layout including the information type.
            this.InfoTag = 0x05;
            this.Summary = "车辆状态";
        }

        /// <summary>
        /// 信息类型
        /// </summary>
        [TargetProperty(Order = 1, Size = 1)]
        public override byte InfoTag
        {
            get
            {
                return this.infoTag;
            }

            // Because the setter is internal, code outside this assembly cannot retag a CarStatus;
            // InfoTag stays 0x05 unless internal code changes it.
            internal set
            {
                this.infoTag = value;
            }
        }

        /// <summary>
        /// 加速踏板行程
        /// </summary>
        [TargetProperty(Order = 2, Size = 1)]
        public byte JiaSuTaBanXingCheng
        {
            get
            {
                return this.jiaSuTaBanXingCheng;
            }

            // Stores the raw byte; no range check or unit conversion is applied here, as with
            // every data property in this file.
            set
            {
                this.jiaSuTaBanXingCheng = value;
            }
        }

        /// <summary>
        /// 制动踏板状态
        /// </summary>
        [TargetProperty(Order = 3, Size = 1)]
        public byte ZhiDongTaBanStatus
        {
            get
            {
                return this.zhiDongTaBanStatus;
            }

            set
            {
                this.zhiDongTaBanStatus = value;
            }
        }

        /// <summary>
        /// 动力系统就绪
        /// </summary>
        [TargetProperty(Order = 4, Size = 1)]
        public byte DongLiXiTongJiuXu
        {
            get
            {
                return this.dongLiXiTongJiuXu;
            }

            set
            {
                this.dongLiXiTongJiuXu = value;
            }
        }

        /// <summary>
        /// 紧急下电请求
        /// </summary>
        [TargetProperty(Order = 5, Size = 1)]
        public byte JingJiXiaDianRequest
        {
            get
            {
                return this.jingJiXiaDianRequest;
            }

            set
            {
                this.jingJiXiaDianRequest = value;
            }
        }

        /// <summary>
        /// 车辆当前状态
        /// </summary>
        [TargetProperty(Order = 6, Size = 1)]
        public byte CarCurrentStatus
        {
            get
            {
                return this.carCurrentStatus;
            }

            set
            {
                this.carCurrentStatus = value;
            }
        }

        /// <summary>
        /// 消息概要
        /// </summary>
        public override string Summary
        {
            // Summary has no TargetProperty, so it carries no Order or Size and stays outside the
            // declared field layout; it holds the caption set in the constructor.
            get
            {
                return this.summary;
            }

            internal set
            {
                this.summary = value;
            }
        }
    }

    /// <summary>
    /// 驱动电机数据
    /// </summary>
    [TargetProperty(Size = 20)]
    public class QuDongJiData : BaseRealUnit
    {
        /// <summary>
        /// 信息类型
        /// </summary>
        private byte infoTag;

        /// <summary>
        /// 驱动电机控制器温度
        /// </summary>
        private byte dianJiKongZhiQiWenDu;

        /// <summary>
        /// 驱动电机转速
        /// </summary>
        private UInt16 quDongDianJiZhuanSu;

        /// <summary>
        /// 驱动电机温度
        /// </summary>
        private byte quDongDianJiWenDu;

        /// <summary>
        /// 电机母线电流
        /// </summary>
        private UInt16 dianJiMuXianDianLiu;

        /// <summary>
        /// 消息概要
        /// </summary>
        private string summary;

        /// <summary>
        /// 构造函数
        /// </summary>
        public QuDongJiData()
        {
            // The field Sizes here sum to 1+1+2+1+2 = 7 bytes across Orders 1 to 5, while the
            // class itself is marked with Size 20.
            this.InfoTag = 0x04;
            this.Summary = "驱动电机数据";
        }

        /// <summary>
        /// 信息类型
        /// </summary>
        [TargetProperty(Order = 1, Size = 1)]
        public override byte InfoTag
        {
            get
            {
                return this.infoTag;
            }

            internal set
            {
                this.infoTag = value;
            }
        }

        /// <summary>
        /// 驱动电机控制器温度
        /// </summary>
        [TargetProperty(Order = 2, Size = 1)]
        public byte DianJiKongZhiQiWenDu
        {
            get
            {
                return this.dianJiKongZhiQiWenDu;
            }

            set
            {
                this.dianJiKongZhiQiWenDu = value;
            }
        }

        /// <summary>
        /// 驱动电机转速
        /// </summary>
        [TargetProperty(Order = 3, Size = 2)]
        public UInt16 QuDongDianJiZhuanSu
        {
            get
            {
                return this.quDongDianJiZhuanSu;
            }

            // The two-byte values are held as UInt16 to match Size 2, so they span 0 to 65535 as
            // stored; no scaling or offset is applied in this class.
            set
            {
                this.quDongDianJiZhuanSu = value;
            }
        }

        /// <summary>
        /// 驱动电机温度
        /// </summary>
        [TargetProperty(Order = 4, Size = 1)]
        public byte QuDongDianJiWenDu
        {
            get
            {
                return this.quDongDianJiWenDu;
            }

            set
            {
                this.quDongDianJiWenDu = value;
            }
        }

        /// <summary>
        /// 电机母线电流
        /// </summary>
        [TargetProperty(Order = 5, Size = 2)]
        public UInt16 DianJiMuXianDianLiu
        {
            get
            {
                return this.dianJiMuXianDianLiu;
            }

            // DianJiMuXianDianLiu is the last field, at Order 5, closing the 7-byte declared
            // layout.
            set
            {
                this.dianJiMuXianDianLiu = value;
            }
        }

        /// <summary>
        /// 消息概要
        /// </summary>
        public override string Summary
        {
            get
            {
                return this.summary;
            }

            internal set
            {
                this.summary = value;
            }
        }
    }
}
