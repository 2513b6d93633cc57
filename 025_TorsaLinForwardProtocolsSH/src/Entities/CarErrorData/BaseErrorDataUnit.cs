/*
 * Holds one group of abnormal-alarm signals, tagged by an information type, together with a signal
 * count and the list of BaoJingXinHaoDataUnit entries. The Summary text is built lazily: reading
 * Summary while it is null or empty calls FullSummary, which picks a caption from InfoTag and
 * writes it back through the Summary setter. Set InfoTag before the first read of Summary, because
 * a caption once stored is not rebuilt when InfoTag later changes.
 */
namespace TorsaLin.Forward.Protocols.SH.Entities.CarErrorData
{
    using System.Collections.Generic;

    using DBEntity;

    /// <summary>
    /// 车辆异常报警数据基类
    /// </summary>
    public class BaseErrorDataUnit
    {
        /// <summary>
        /// 概要
        /// </summary>
        private string summary;

        /// <summary>
        /// 信息类型
        /// </summary>
        private byte infoTag;

        /// <summary>
        /// 包数量
        /// </summary>
        private byte baoJingXinHaoTotal;

        /// <summary>
        /// 数据链表
        /// </summary>
        private List<BaoJingXinHaoDataUnit> list;

        /// <summary>
        /// 信息类型
        /// </summary>
        public byte InfoTag
        {
            get
            {
                return this.infoTag;
            }

            set
            {
                this.infoTag = value;
            }
        }

        /// <summary>
        /// 概要
        /// </summary>
        public string Summary
        {
            get
            {
                // When InfoTag is outside 0x01 to 0x04, FullSummary stores null, so this check
                // passes on every read and the lookup runs again each time, returning null.
                if (string.IsNullOrEmpty(this.summary))
                {
                    this.FullSummary();
                }

                return this.summary;
            }

            set
            {
                this.summary = value;
            }
        }

        /// <summary>
        /// 填充概要
        /// </summary>
        protected void FullSummary()
        {
            string str = null;

            // Tags map as 0x01 motor controller, 0x02 vehicle controller, 0x03 battery management
            // and 0x04 braking; for example InfoTag 0x03 yields the BMS caption with its tabs kept
            // as written.
            if (this.InfoTag == 0x01)
            {
                str = "\t电机控制器（MCU）异常报警";
            }
            else if (this.InfoTag == 0x02)
            {
                str = "\t整车控制器（VCU）异常报警\t\t\t\t\t\t\t";
            }
            else if (this.InfoTag == 0x03)
            {
                str = "\t电池管理系统（BMS）异常报警\t\t\t\t\t\t\t";
            }
            else if (this.InfoTag == 0x04)
            {
                str = "\t制动系统异常报警\t\t\t\t\t\t\t";
            }

            this.Summary = str;
        }

        /// <summary>
        /// 包数量
        /// </summary>
        [TargetProperty(Order = 2, Size = 1)]
        public byte BaoJingXinHaoTotal
        {
            get
            {
                return this.baoJingXinHaoTotal;
            }

            // Nothing here ties BaoJingXinHaoTotal to List.Count; callers set both.
            set
            {
                this.baoJingXinHaoTotal = value;
            }
        }

        /// <summary>
        /// 数据链表
        /// </summary>
        [TargetProperty(Order = 2)]
        public List<BaoJingXinHaoDataUnit> List
        {
            get
            {
                return this.list;
            }

            set
            {
                this.list = value;
            }
        }
    }
}
