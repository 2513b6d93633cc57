using System;

namespace TorsaLin.Utilities.DataAccess
{
    /// <summary>
    /// 此类主要用于记录首次上报的设备ID相关信息，在定期上报信息中通过设备ID来与加密机进行对应
    /// </summary>
    [Serializable]
    public class BaseDataEntity
    {
        public ushort InterfaceId { get; set; }
        /// <summary>
        /// SOCKET号。每次重启该号会重新分配
        /// </summary>
        public uint TerminalCode { get; set; }
        /// <summary>
        /// 入库序列
        /// </summary>
        public int DbSeq { get; set; }
    }
}
