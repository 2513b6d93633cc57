/*
 * Builds an authentication message on the shared terminal protocol base, setting its Afn code and
 * stamping the travel time on construction.
 */
using System;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Entities.ProtocolEntity
{
    /// <summary> 车辆设置身份认证实体
    /// </summary>
    public class AuthenticationEntity : TerminalBaseProtocolEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AuthenticationEntity()
        {
            this.Afn = 0x02;
            this.TravelTime = DateTime.Now;
        }
    }
}
