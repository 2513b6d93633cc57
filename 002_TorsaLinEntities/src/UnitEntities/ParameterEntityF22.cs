/*
 * Query unit F22: the J1939 DM1 error codes.
 * AFN 0x0A and FN 0x0220 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数查询F22:J1939错误码
    /// </summary>
    public class ParameterEntityF22 : BaseFNEntity
    {
        public ParameterEntityF22()
        {
            AFN = 0x0A;
            FN = 0x0220;
        }
        /// <summary>
        /// 关于J1939获取DM1错误码的字符串
        /// </summary>
        public string J1939ErrorCode { get; set; }
    }
}
