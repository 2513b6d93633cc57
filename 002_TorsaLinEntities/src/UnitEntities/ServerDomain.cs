using System;

namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 服务器域名或IP
    /// </summary>
    public struct ServerDomain
    {
        /// <summary>
        /// 服务器端口
        /// </summary>
        public UInt16 Port;
        /// <summary>
        /// 服务器域名
        /// </summary>
        public String Domin;
    }
}
