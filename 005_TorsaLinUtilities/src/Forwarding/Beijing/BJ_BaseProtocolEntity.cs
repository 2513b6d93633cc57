using System;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Utilities.Forwarding.Beijing
{
    public abstract class BJ_BaseProtocolEntity
    {
        /// <summary>
        /// 客户端标识
        /// </summary>
        public string VehicleType { get; set; }

        /// <summary>
        /// 车牌号码
        /// </summary>
        public string LicensePlate { get; set; }

        /// <summary>
        /// 终端ID
        /// </summary>
        public int TerminalCode { get; set; }
        /// <summary>
        /// 行驶记录时间
        /// </summary>
        public DateTime TravelTime { get; set; }

        /// <summary>
        /// 命令字
        /// </summary>
        public string CommandType { get; set; }

        protected BJ_BaseProtocolEntity()
        {
            VehicleType = "g1";
        }
    }
}
