/*
 * Status unit F2: the lock status byte.
 * AFN 0x0D and FN 0x0002 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 状态查询F2:锁车状态
    /// </summary>
    public class QueryStatusEntityF2 : BaseFNEntity
    {
        public QueryStatusEntityF2()
        {
            AFN = 0x0D;
            FN = 0x0002;
        }
        /// <summary>
        /// 锁车状态
        /// </summary>
        public byte HexLockStatus { get; set; }
    }
}
