/*
 * Parameter unit F2: the server domain and port; a field, because the Methods set its members in place.
 * AFN 0x04 and FN 0x0002 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数F2:服务器域名和端口
    /// </summary>
    public class ParameterEntityF2 : BaseFNEntity
    {
        public ParameterEntityF2()
        {
            AFN = 0x04;
            FN = 0x0002;
        }
        /// <summary>
        /// 服务器
        /// </summary>
        public ServerDomain ServerDomain;
    }
}
