/*
 * Query unit F28: the ICCID of the SIM card.
 * AFN 0x0A and FN 0x0308 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数查询F28:ICCID
    /// </summary>
    public class ParamemterQueryEntityF28 : BaseFNEntity
    {
        public ParamemterQueryEntityF28()
        {
            AFN = 0x0A;
            FN = 0x0308;
        }
        /// <summary>
        /// SIM卡ICCID
        /// </summary>
        public string ICCID { get; set; }
    }
}
