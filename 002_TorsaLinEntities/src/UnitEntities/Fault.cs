using System;

namespace TorsaLin.Entities.UnitEntities
{
    public struct Fault
    {
        /// <summary>
        /// 故障事件标识
        /// </summary>
        public byte EventFlag;
        /// <summary>
        /// 故障开始时间
        /// </summary>
        public DateTime BeginTime;
        /// <summary>
        /// 故障解除时间
        /// </summary>
        public DateTime EndlessTime;
        /// <summary>
        /// 故障的字典值
        /// </summary>
        public string FaultCode;
        /// <summary>
        /// 故障模式标识(FMI)
        /// </summary>
        public int FMI;
        /// <summary>
        /// 可疑参数编号(SPN)
        /// </summary>
        public int SPN;
        /// <summary>
        /// 源地址(SA)
        /// </summary>
        public int SA;
    }
}
