/*
 * One real-time frame on its way to the sync points that registered its terminal
 * (RealDataTransmissionSendBuffer): first the terminal frame with the points to reach, then, per
 * point, the API bytes to send.
 */
using System.Collections.Generic;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Core.SyncInteractive
{
    /// <summary>
    /// 实时数据转发到同步点
    /// </summary>
    public class RealDataToSyncPointEntity
    {
        /// <summary>
        /// 所属对象池
        /// </summary>
        public IPool Pool { get; set; }

        /// <summary>
        /// 终端实时数据
        /// </summary>
        public BaseUdpProtocolEntity Protocol { get; set; }

        /// <summary>
        /// 终端编号
        /// </summary>
        public uint TerminalCode { get; set; }

        /// <summary>
        /// 转发目标的同步点 [TagName, 同步点]
        /// </summary>
        public Dictionary<string, SyncPoint> Transmission { get; set; }

        /// <summary>
        /// 发送的同步点
        /// </summary>
        public SyncPoint SyncPoint { get; set; }

        /// <summary>
        /// 要发送的 API 报文
        /// </summary>
        public byte[] ToSendBytes { get; set; }
    }
}
