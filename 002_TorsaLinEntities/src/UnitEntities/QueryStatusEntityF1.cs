/*
 * Status unit F1: the firmware version of the terminal.
 * AFN 0x0D and FN 0x0001 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 状态查询F1:固件版本
    /// </summary>
    public class QueryStatusEntityF1 : BaseFNEntity
    {
        public QueryStatusEntityF1()
        {
            AFN = 0x0D;
            FN = 0x0001;
        }
        /// <summary>
        /// 固件版本
        /// </summary>
        public string Fireware { get; set; }
    }
}
