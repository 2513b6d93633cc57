/*
 * Query unit F27: the data traffic used.
 * AFN 0x0A and FN 0x0304 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数查询F27:已用流量
    /// </summary>
    public class ParamemterQueryEntityF27 : BaseFNEntity
    {
        public ParamemterQueryEntityF27()
        {
            AFN = 0x0A;
            FN = 0x0304;
        }
        /// <summary>
        /// 已用流量
        /// </summary>
        public uint UsedFlux { get; set; }
    }
}
