/*
 * The forwarding of one ApiSave sync point through its file on disk (RealSendBytesToDisk): the
 * send task, its file's persistence status and how many records were written and sent.
 */
using System;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities;

namespace TorsaLin.Core.TerminalSend.MappedFile
{
    /// <summary>
    /// 同步点的持久化发送缓冲
    /// </summary>
    public class SendTagsBuffer
    {
        /// <summary>
        /// 持久化的键(RealDataSendPersistence.GetKey)
        /// </summary>
        public string TagKey { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 发送线程是否继续
        /// </summary>
        public bool CanRun { get; set; }

        /// <summary>
        /// 发送的同步点
        /// </summary>
        public SyncPoint SyncPoint { get; set; }

        /// <summary>
        /// 发送线程
        /// </summary>
        public TaskEx Task { get; set; }

        /// <summary>
        /// 持久化状态
        /// </summary>
        public PersistenceStatus PerStatus { get; set; }

        /// <summary>
        /// 写入条数
        /// </summary>
        public long WriteCount { get; set; }

        /// <summary>
        /// 发送条数(移除后为 -1)
        /// </summary>
        public long SendCount { get; set; }
    }
}
