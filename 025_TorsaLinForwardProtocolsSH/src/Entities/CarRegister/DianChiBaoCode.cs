/*
 * Plain data holder for a battery pack code whose six properties carry TargetProperty Order and
 * Size values; the declared sizes 4+1+2+2+3+2 give a 14-byte record when the fields are laid out
 * in Order sequence.
 */
using System;

namespace TorsaLin.Forward.Protocols.SH.Entities.CarRegister
{
    /// <summary>
    /// The production date property carries both a 3-byte TargetProperty Size and a DBCTime(6)
    /// attribute; these are separate attribute arguments, so changing one does not change the
    /// other.
    /// </summary>
    public class DianChiBaoCode
    {
        /// <summary>
        /// 生产商
        /// </summary>
        [TargetProperty(Order = 1, Size = 4)]
        public byte[] ShengChanShangCode { get; set; }

        /// <summary>
        /// 电池类型
        /// </summary>
        [TargetProperty(Order = 2, Size = 1)]
        public byte DianChiLeiXingCode { get; set; }

        /// <summary>
        /// 额定电量
        /// </summary>
        [TargetProperty(Order = 3, Size = 2)]
        public UInt16 EDingNengLiang { get; set; }

        /// <summary>
        /// 额定电压
        /// </summary>
        [TargetProperty(Order = 4, Size = 2)]
        public UInt16 EDingDianYa { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        [TargetProperty(Order = 5, Size = 3)]
        [DBCTime(6)]
        public byte[] DianChiShengChanRiQiCode { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        [TargetProperty(Order = 6, Size = 2)]
        public UInt16 LiuShuiHao { get; set; }
    }
}
