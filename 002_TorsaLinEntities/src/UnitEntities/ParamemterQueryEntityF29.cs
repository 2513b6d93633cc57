/*
 * Query unit F29: UDS diagnosis bytes.
 * AFN 0x0A and FN 0x0310 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数查询F29:UDS诊断
    /// </summary>
    public class ParamemterQueryEntityF29 : BaseFNEntity
    {
        public ParamemterQueryEntityF29()
        {
            AFN = 0x0A;
            FN = 0x0310;
        }
        /// <summary>
        /// UDS诊断数据
        /// </summary>
        public byte[] UDSDiagnosis { get; set; }
    }
}
