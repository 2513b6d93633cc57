/*
 * Defines the abnormal-alarm message: message type 0x03, a 6-byte collection time and a list of
 * BaseErrorDataUnit groups, each with its own information type and signal entries.
 */
namespace TorsaLin.Forward.Protocols.SH.Entities
{
    using System.Collections.Generic;

    using CarErrorData;

    using DBEntity;

    /// <summary>
    /// 车辆异常报警数据
    /// </summary>
    public class CheLiangBaoJingData : SHBaseForwardProtocol
    {
        /// <summary>
        /// 数据采集时间
        /// </summary>
        private byte[] dataCollectTime;

        /// <summary>
        /// 故障数据链表
        /// </summary>
        private List<BaseErrorDataUnit> errorDataList;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CheLiangBaoJingData()
        {
            // One local value sets both MessageType and the command unit's CmdTag, keeping them
            // equal; Ver and the caption follow.
            byte msgType = 0x03;

            this.MessageType = msgType;

            this.CmdUnit = new ForwardCmdUnit { CmdTag = msgType };

            this.Ver = 0.4;
            this.Summary = "车辆异常报警数据";
        }

        /// <summary>
        /// 数据采集时间
        /// </summary>
        [TargetProperty(Order = 1, Size = 6)]
        [DBCTime(6)]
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
        /// 故障数据链表
        /// </summary>
        [TargetProperty(Order = 2)]
        public List<BaseErrorDataUnit> ErrorDataList
        {
            get
            {
                // ErrorDataList is null until assigned; each group's own Summary is built from its
                // InfoTag on first read.
                return this.errorDataList;
            }

            set
            {
                this.errorDataList = value;
            }
        }
    }
}
