using System;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Entities.UnitEntities;

namespace TorsaLin.Entities.ProtocolEntity
{
    /// <summary> 故障传播实体 
    /// </summary>
    public class FaultPropagationEntity : TerminalBaseProtocolEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public FaultPropagationEntity()
        {
            this.Afn = 0x20;
            this.TravelTime = DateTime.Now;
        }
        /// <summary> 故障列表
        /// </summary>
        private Fault[] faultEnities;
        /// <summary> 故障列表
        /// </summary>
        public Fault[] FaultEnities
        {
            get { return faultEnities; }
            set { faultEnities = value; }
        }

        /// <summary> 结果
        /// </summary>
        private uint status;
        /// <summary> 结果
        /// </summary>
        public uint Status
        {
            get { return status; }
            set { status = value; }
        }
    }
}
