/*
 * Holds one alarm signal entry of an abnormal-alarm report: a signal number, a signal value and a
 * fault level, each a single byte. The three properties carry TargetProperty Order values 1 to 3,
 * each with Size 1, so the declared layout comes to three bytes in that order.
 */
namespace TorsaLin.Forward.Protocols.SH.Entities.CarErrorData
{
    using DBEntity;

    /// <summary>
    /// 故障信号单元
    /// </summary>
    public class BaoJingXinHaoDataUnit
    {
        /// <summary>
        /// 报警信号序号
        /// </summary>
        private byte baoJingXinHaoNo;

        /// <summary>
        /// 报警信号值
        /// </summary>
        private byte baoJingXinHaoValue;

        /// <summary>
        /// 故障等级【1：1级，2：2级，3：3级】
        /// </summary>
        private byte level;

        /// <summary>
        /// 报警信号序号
        /// </summary>
        [TargetProperty(Order = 1, Size = 1)]
        public byte BaoJingXinHaoNo
        {
            get
            {
                return this.baoJingXinHaoNo;
            }

            set
            {
                this.baoJingXinHaoNo = value;
            }
        }

        /// <summary>
        /// 报警信号值
        /// </summary>
        [TargetProperty(Order = 2, Size = 1)]
        public byte BaoJingXinHaoValue
        {
            get
            {
                return this.baoJingXinHaoValue;
            }

            set
            {
                this.baoJingXinHaoValue = value;
            }
        }

        /// <summary>
        /// 故障等级【1：1级，2：2级，3：3级】
        /// </summary>
        [TargetProperty(Order = 3, Size = 1)]
        public byte Level
        {
            get
            {
                return this.level;
            }

            // Level stores any byte as given; the 1 to 3 range in the summary is not checked here,
            // so a value such as 0 or 4 passes through unchanged.
            set
            {
                this.level = value;
            }
        }
    }
}
