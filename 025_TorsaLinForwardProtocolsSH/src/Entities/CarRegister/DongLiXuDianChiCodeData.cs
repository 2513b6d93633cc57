/*
 * Holds one entry of the battery registration list: a one-byte pack number, a 14-byte
 * DianChiBaoCode and a 5-byte reserved field, at Orders 1 to 3. The declared Sizes add up to
 * 1+14+5 = 20 bytes per entry.
 */
namespace TorsaLin.Forward.Protocols.SH.Entities.CarRegister
{
    using DBEntity;

    /// <summary>
    /// 动力蓄电池编码连表数据
    /// </summary>
    public class DongLiXuDianChiCodeData
    {
        /// <summary>
        /// 动力蓄电池序列号
        /// </summary>
        private byte dongLiXuDianChiBaoNo;

        /// <summary>
        /// 动力蓄电池编码
        /// </summary>
        private DianChiBaoCode dongLiXuDianChiBaoCode;

        /// <summary>
        /// 预留
        /// </summary>
        private byte[] yuLiu;

        /// <summary>
        /// 动力蓄电池序列号
        /// </summary>
        [TargetProperty(Order = 1, Size = 1)]
        public byte DongLiXuDianChiBaoNo
        {
            get
            {
                return this.dongLiXuDianChiBaoNo;
            }

            set
            {
                this.dongLiXuDianChiBaoNo = value;
            }
        }

        /// <summary>
        /// 动力蓄电池编码
        /// </summary>
        [TargetProperty(Order = 2, Size = 14)]
        public DianChiBaoCode DongLiXuDianChiBaoCode
        {
            get
            {
                return this.dongLiXuDianChiBaoCode;
            }

            // DongLiXuDianChiBaoCode is null until assigned.
            set
            {
                this.dongLiXuDianChiBaoCode = value;
            }
        }

        /// <summary>
        /// 预留
        /// </summary>
        [TargetProperty(Order = 3, Size = 5)]
        public byte[] YuLiu
        {
            get
            {
                return this.yuLiu;
            }

            // YuLiu is declared Size 5, but the setter stores any array, null by default, without
            // checking its length.
            set
            {
                this.yuLiu = value;
            }
        }
    }
}
