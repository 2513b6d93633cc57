/*
 * Vehicle fault unit F1: the faults the terminal reports.
 * AFN 0x20 and FN 0x0001 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 车辆故障F1:故障上报
    /// </summary>
    public class VehicleFaultEntityF1 : BaseFNEntity
    {
        public VehicleFaultEntityF1()
        {
            AFN = 0x20;
            FN = 0x0001;
        }
        /// <summary>
        /// 故障集合
        /// </summary>
        public Fault[] FaultEnities { get; set; }
    }
}
