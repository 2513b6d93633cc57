/*
 * Query unit F23: the lock status of the vehicle.
 * AFN 0x0A and FN 0x0240 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数查询F23:锁车状态
    /// </summary>
    public class ParameterEntityF23 : BaseFNEntity
    {
        public ParameterEntityF23()
        {
            AFN = 0x0A;
            FN = 0x0240;
        }
        /// <summary>
        /// 锁车状态 0为车辆未锁定，1 为车厢门锁定, 3车辆与车厢锁定。
        /// </summary>
        public byte LockCarStatus { get; set; }
    }
}
