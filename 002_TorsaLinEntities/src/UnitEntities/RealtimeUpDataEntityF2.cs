/*
 * Real-time data unit F2: the time the terminal took the data.
 * AFN 0x0C and FN 0x0002 are set by default; callers may overwrite both.
 */
using System;

namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F2:数据采集时间
    /// </summary>
    public class RealtimeUpDataEntityF2 : BaseFNEntity
    {
        public RealtimeUpDataEntityF2()
        {
            AFN = 0x0C;
            FN = 0x0002;
        }
        /// <summary>
        /// 数据采集时间
        /// </summary>
        public DateTime TravelTime { get; set; }
    }
}
