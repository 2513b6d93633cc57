using System;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Entities.ProtocolEntity
{
   /// <summary> 查询状态
   /// </summary>
    public class QueryStatusEntity : TerminalBaseProtocolEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryStatusEntity()
        {
            Afn = 0x0d;
            TravelTime = DateTime.Now;
        }
        /// <summary> 返回值
        /// </summary>
        public object Result;
        /// <summary> 时段1电价
        /// </summary>
        public ushort ChargePrice1;
        /// <summary> 时段2电价
        /// </summary>
        public ushort ChargePrice2;
        /// <summary> 时段3电价
        /// </summary>
        public ushort ChargePrice3;
        /// <summary>
        /// 时段4电价
        /// </summary>
        public ushort ChargePrice4;
        /// <summary> 综合电费
        /// </summary>
        public string ChargeForDay;
    }
}
