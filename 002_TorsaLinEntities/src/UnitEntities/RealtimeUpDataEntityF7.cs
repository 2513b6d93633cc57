/*
 * Real-time data unit F7: alarm type and the time the alarm began.
 * AFN 0x0C and FN 0x0040 are set by default; callers may overwrite both.
 */
using System;

namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F7:报警
    /// </summary>
    public class RealtimeUpDataEntityF7 : BaseFNEntity
    {
        public RealtimeUpDataEntityF7()
        {
            AFN = 0x0C;
            FN = 0x0040;
        }
        /// <summary>
        /// 报警类型
        /// </summary>
        public int AlarmType { get; set; }
        /// <summary>
        /// 报警开始时间
        /// </summary>
        public DateTime AlarmBeginTime { get; set; }
    }
}
