/*
 * Vehicle fault unit F3: the fault status word.
 * AFN 0x20 and FN 0x0004 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 车辆故障F3:故障状态
    /// </summary>
    public class VehicleFaultEntityF3 : BaseFNEntity
    {
        public VehicleFaultEntityF3()
        {
            AFN = 0x20;
            FN = 0x0004;
        }
        /// <summary>
        /// 故障状态
        /// </summary>
        public uint Status { get; set; }
    }
}
