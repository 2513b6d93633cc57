/*
 * Vehicle registration block that sets both the message type and the command tag to 0x01 and
 * implements IChildForward with a fixed child command. Fifteen ordered fields declare a 53-byte
 * layout: 1+6+1+20+1+1+2+2+2+1+1+1+2+1+11.
 */
using System;

namespace TorsaLin.Forward.Protocols.SH.Entities
{
    /// <summary>
    /// 车辆注册数据块
    /// </summary>
    public class ZhuCeData : SHBaseForwardProtocol, IChildForward
    {
        public ZhuCeData()
        {
            MessageType = 0x01;
            CmdUnit = new ForwardCmdUnit() {CmdTag = 0x01};
            Ver = 0.4;
            Summary = "车辆注册信息";
        }

        /// <summary>
        /// ChildCmd has no setter and always returns 1. It is also Order 1, so the child command
        /// comes first in the declared layout, ahead of every settable field.
        /// </summary>
        [TargetProperty(Order = 1, Size = 1)]
        public byte ChildCmd { get { return 1; } }


        /// <summary>
        /// Kept as six raw bytes; this class does no conversion from any date type.
        /// </summary>
        [TargetProperty(Order = 2, Size = 6)]
        public byte[] ZhuCeTime { get; set; }

        [TargetProperty(Order = 3, Size = 1)]
        public byte CarType { get; set; }

        [TargetProperty(Order = 4, Size = 20)]
        public byte[] CarXingHao { get; set; }

        [TargetProperty(Order = 5, Size = 1)]
        public byte ChuNengZhuangZhi { get; set; }
    
        [TargetProperty(Order = 6, Size = 1)]
        public byte QuDongJiType { get; set; }
    
        [TargetProperty(Order = 7, Size = 2)]
        public UInt16 QuDongJiEDingGongLv { get; set; }
    
        [TargetProperty(Order = 8, Size = 2)]
        public UInt16 QuDongJiEDingSpeed { get; set; }
    
        [TargetProperty(Order = 9, Size = 2)]
        public UInt16 QuDongJiEDingZhuangJu { get; set; }
    
        [TargetProperty(Order = 10, Size = 1)]
        public byte QuDongJiEDingAnZhuangShuLiang { get; set; }

        [TargetProperty(Order = 11, Size = 1)]
        public byte QuDongJiEDingWeiZhi { get; set; }

        [TargetProperty(Order = 12, Size = 1)]
        public byte QuDongJiEDingLengQueFangFa { get; set; }

        [TargetProperty(Order = 13, Size = 2)]
        public UInt16 DianDongQiCheXuShiMileage { get; set; }

        [TargetProperty(Order = 14, Size = 1)]
        public byte DianDongQiCheZuiGaoSpeed { get; set; }

        /// <summary>
        /// Eleven trailing bytes bring the declared sizes up to the 53-byte total.
        /// </summary>
        [TargetProperty(Order = 15, Size = 11)]
        public byte[] YuLiu { get; set; }
    }
}
