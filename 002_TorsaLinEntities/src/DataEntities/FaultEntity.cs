/*
 * One vehicle fault a terminal reported (AFN 0x20 F1), or the end of its fault recording (F3,
 * EventFlag -1).
 */
using System;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 车辆故障
    /// </summary>
    public class FaultEntity : BaseDataEntity
    {
        public FaultEntity()
        {
            InterfaceId = 10;
        }

        public string GUID { get; set; }
        /// <summary> 故障码
        /// </summary>
        public string FaultCode { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary> 故障事件标识
        /// </summary>
        public int EventFlag { get; set; }
        public int FMI { get; set; }
        public int SPN { get; set; }
        public int SA { get; set; }
        /// <summary> 车辆编号
        /// </summary>
        public long CarID { get; set; }
    }
}
