/*
 * One API message on its way to a sync point (SyncDataInteractiveSendBuffer): the message, the
 * point it goes to (null: broadcast) and the pool it returns to once sent.
 */
using TorsaLin.SyncStatus;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Core.SyncInteractive
{
    /// <summary>
    /// 发送到数据同步节点的指令
    /// </summary>
    public class SyncCommandEntity
    {
        /// <summary>
        /// 所属对象池
        /// </summary>
        public IPool Pool { get; set; }

        /// <summary>
        /// API 协议
        /// </summary>
        public BaseTcpProtocolEntity Protocol { get; set; }

        /// <summary>
        /// 目标同步点,为空时广播
        /// </summary>
        public SyncPoint Client { get; set; }

        /// <summary>
        /// 终端编号
        /// </summary>
        public uint TerminalCode { get; set; }
    }
}
