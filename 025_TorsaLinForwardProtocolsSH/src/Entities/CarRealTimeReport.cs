/*
 * Defines the real-time report message: message type 0x02, a 6-byte collection time and a list of
 * BaseRealUnit entries that may mix any real-time units, each identifying itself by its own
 * InfoTag.
 */
namespace TorsaLin.Forward.Protocols.SH.Entities
{
    using System.Collections.Generic;

    using CarRealTimeDataReport;

    using DBEntity;

    /// <summary>
    /// 车辆实时上报
    /// </summary>
    public class CarRealTimeReport : SHBaseForwardProtocol
    {
        /// <summary>
        /// 数据采集时间
        /// </summary>
        private byte[] dataCollectTime;

        /// <summary>
        /// 实时上报对象链表
        /// </summary>
        private List<BaseRealUnit> realUnit;

        /// <summary>
        /// 初始化<see cref="CarRealTimeReport"/>类的新实例。
        /// </summary>
        public CarRealTimeReport()
        {
            // One local value feeds both MessageType and the command unit's CmdTag, so the two
            // start out equal; Ver 0.4 and the caption are set with them.
            byte msgType = 0x02;

            this.MessageType = msgType;

            this.CmdUnit = new ForwardCmdUnit { CmdTag = msgType };

            this.Ver = 0.4;
            this.Summary = "车辆实时上报";
        }

        /// <summary>
        /// 数据采集时间
        /// </summary>
        [DBCTime(6)]
        [TargetProperty(Order = 1, Size = 6)]
        public byte[] DataCollectTime
        {
            get
            {
                return this.dataCollectTime;
            }

            set
            {
                this.dataCollectTime = value;
            }
        }

        /// <summary>
        /// 实时上报对象链表
        /// </summary>
        [TargetProperty(Order = 2)]
        public List<BaseRealUnit> RealUnit
        {
            get
            {
                // RealUnit is null until a caller assigns a list.
                return this.realUnit;
            }

            set
            {
                this.realUnit = value;
            }
        }
    }
}
