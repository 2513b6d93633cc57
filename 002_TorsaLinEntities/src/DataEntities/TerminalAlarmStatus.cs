/*
 * One alarm of a terminal. Operation 1 adds the row, 2 updates it (its end time), as AlarmBuffer
 * hands it on.
 */
using System;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 终端报警记录
    /// </summary>
    public class TerminalAlarmStatus : BaseDataEntity
    {
        public TerminalAlarmStatus()
        {
            InterfaceId = 5;
        }

        /// <summary> 车辆编号
        /// </summary>
        public long CARID { get; set; }
        /// <summary> 报警类型
        /// </summary>
        public int AlarmType { get; set; }
        /// <summary> 报警开始时间
        /// </summary>
        public DateTime BeginTime { get; set; }
        /// <summary> 报警结束时间
        /// </summary>
        public DateTime? EndTime { get; set; }
        /// <summary> 1:新增 2:更新
        /// </summary>
        public int Operation { get; set; }
    }
}
