/*
 * Keeps one DataInteractionEntity per terminal code in a list sorted ascending by TerminalCode,
 * shared through Create. Push replaces the entry with a matching code or inserts the new one at
 * its sorted position, and Remove deletes by code. Lookups binary-search the sorted list. Inserts
 * and removals take the wrl writer lock, while GetInteractionEntity takes the separate rwl reader
 * lock.
 */
using System;
using System.Collections.Generic;
using TorsaLin.Utilities.BaseSocket;
using System.Collections.Concurrent;
using System.Threading;

namespace TorsaLin.Utilities.Queue
{
    /// <summary>
    /// 数据交互队列
    /// </summary>
    public class DataInteractionQueue
    {
        private static DataInteractionQueue Instance;
        private readonly List<DataInteractionEntity> DataInteractionEntities;
        private readonly ReaderWriterLock rwl;
        private readonly ReaderWriterLock wrl;

        /// <summary>
        /// 创建方法
        /// </summary>
        public static DataInteractionQueue Create()
        {
            return Instance ?? (Instance = new DataInteractionQueue());
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataInteractionQueue()
        {
            // The initial capacity is the configured terminal count; the list can still grow past
            // it.
            if (DataInteractionEntities == null) DataInteractionEntities = new List<DataInteractionEntity>(CoreConfig.Create().MaxTerminalCount);
            if (rwl == null) rwl = new ReaderWriterLock();
            if (wrl == null) wrl = new ReaderWriterLock();
        }

        /// <summary>
        /// 推送数据到队列
        /// </summary>
        public void Push(DataInteractionEntity Token)
        {
            // Both searches need the list to be sorted, and every insert goes through GetIndexOf
            // to keep it so.
            int Index = IndexOf(Token.TerminalCode, DataInteractionEntities);
            if (Index == -1)
            {
                // Waits up to 10000 ms; ReaderWriterLock throws ApplicationException if the lock
                // isn't obtained in time.
                wrl.AcquireWriterLock(10000);
                //已经删除,检查当前点的数据情况
                Index = GetIndexOf(Token.TerminalCode, DataInteractionEntities);
                if (Index >= 0) DataInteractionEntities.Insert(Index, Token);
                wrl.ReleaseWriterLock();
            }
            else
            {
                lock (DataInteractionEntities[Index])
                {
                    DataInteractionEntities[Index] = Token;
                }
            }
        }

        /// <summary>
        /// 根据集中器号获取实体
        /// </summary>
        public DataInteractionEntity GetInteractionEntity(uint TerminalCode)
        {
            rwl.AcquireReaderLock(10000);
            int Index = IndexOf(TerminalCode, DataInteractionEntities);
            rwl.ReleaseReaderLock();
            return Index == -1 ? null : DataInteractionEntities[Index];
        }

        /// <summary>
        /// 获取集中器实体集合
        /// </summary>
        public List<DataInteractionEntity> GetInteractionEntities()
        {
            lock (DataInteractionEntities)
            {
                // Returns the internal list itself, not a copy, so callers see later inserts and
                // removals.
                return DataInteractionEntities;
            }
        }
        /// <summary>
        /// 移除队列
        /// </summary>
        /// <returns>是否移除队列</returns>
        public bool Remove(uint TerminalCode)
        {
            int Index = IndexOf(TerminalCode, DataInteractionEntities);
            wrl.AcquireWriterLock(10000);
            if (Index != -1) DataInteractionEntities.RemoveAt(Index);
            wrl.ReleaseWriterLock();
            // Returns true whether or not the code was found.
            return true;
        }
        /// <summary>
        /// 在原有的基础上做排序查找
        /// </summary>
        private int IndexOf(uint terminalcode, List<DataInteractionEntity> lst)
        {
            // Each round checks both ends and then the midpoint, rounded up when start+end is odd.
            // Example with codes 3,5,8,11 and target 8: both ends miss, mid is 2, and it matches.
            // An empty list skips the loop and returns -1.
            int start = 0, end = lst.Count - 1;
            while (start <= end)
            {
                if (lst[start].TerminalCode == terminalcode) return start;//匹配首位
                if (lst[end].TerminalCode == terminalcode) return end;//匹配尾位

                int mid = ((start + end) % 2 == 0) ? (start + end) / 2 : (start + end) / 2 + 1;//匹配中间节点
                if (lst[mid].TerminalCode == terminalcode)
                    return mid;
                else
                {
                    if (terminalcode < lst[mid].TerminalCode)
                        end = mid - 1;
                    else
                        start = mid + 1;
                }
            }
            return -1;
        }
        /// <summary>
        /// 在原有的基础上做排序查找
        /// </summary>
        private int GetIndexOf(uint terminalcode, IList<DataInteractionEntity> lst)
        {
            // Finds the insertion index that keeps the order; an equal code moves start right, so
            // it lands after existing equals. Example: codes 3,5,8,11 and target 9. Mid 2 holds 8,
            // so start becomes 3, then 9 < 11 returns 3.
            if (lst.Count == 0) return 0;
            int start = 0, end = lst.Count - 1;
            while (start <= end)
            {
                if (terminalcode < lst[start].TerminalCode) return start;//匹配首位
                if (terminalcode > lst[end].TerminalCode) return end + 1;//匹配尾位

                int mid = ((start + end) % 2 == 0) ? (start + end) / 2 : (start + end) / 2 + 1;//匹配中间节点
                if (terminalcode < lst[mid].TerminalCode)
                    end = mid - 1;
                else
                    start = mid + 1;

            }
            return start;
        }
    }
}
