/*
 * 同步点添加、删除事件的参数。
 */
using System;

namespace TorsaLin.SyncStatus
{
    /// <summary>
    /// 同步点事件参数
    /// </summary>
    public class SyncPointEventArgs : EventArgs
    {
        /// <summary>
        /// Keeps the given sync point as it is. The property is set only here, so every handler
        /// sees the same object.
        /// </summary>
        public SyncPointEventArgs(SyncPoint syncPoint)
        {
            SyncPoint = syncPoint;
        }

        /// <summary>
        /// 同步点
        /// </summary>
        public SyncPoint SyncPoint { get; private set; }
    }
}
