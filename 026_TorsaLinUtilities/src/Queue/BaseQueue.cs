/*
 * A bounded FIFO over a ConcurrentQueue. Push enqueues and, once the count passes MaxQueue, drops
 * the oldest item and may log a warning. Pop takes from the front.
 */
using System.Collections.Generic;
using torsaLin.Logs;
using System.Collections.Concurrent;

namespace TorsaLin.Utilities.Queue
{
    /// <summary>
    /// 基础队列类
    /// </summary>
    public class BaseQueue<T> where T : class
    {       
        /// <summary>
        /// 最大队列
        /// </summary>
        public int MaxQueue
        {
            get { return _MaxQueue; }
            set { _MaxQueue = value; }
        }
        /// <summary>
        /// The default cap is one million items.
        /// </summary>
        private int _MaxQueue = 1000000;

        /// <summary>
        /// 达到上限是否打印删除信息
        /// </summary>
        public bool OutOfMaxPrintDelInfo
        {
            get { return outOfMaxPrintDelInfo; }
            set { outOfMaxPrintDelInfo = value; }
        }
        private bool outOfMaxPrintDelInfo = true;

        /// <summary>
        /// 获取当前队列的元素总数
        /// </summary>
        public int QueueCount
        {
            get { return poolQueue.Count; }
        }
        /// <summary>
        /// 增加队列
        /// </summary>
        public void Push(T realdata)
        {
            lock (poolQueue)
            {
                poolQueue.Enqueue(realdata);
                // The check runs after enqueuing, so each push drops at most one item. With
                // MaxQueue 2, pushing a, b, c drops a.
                if (poolQueue.Count > MaxQueue)
                {
                    T t = Pop();
                    if (OutOfMaxPrintDelInfo)
                    {
                        LogProvider.Create().Write(EventType.Warning, string.Format("数据队列已经超过最大值{0},自动删除最旧数据", MaxQueue));
                    }
                }
            }
            // Statistical is an empty hook, called outside the lock.
            Statistical(realdata);
        }
        /// <summary>
        /// 弹出
        /// </summary>
        public T Pop()
        {
            T t;
            // On an empty queue, TryDequeue fails and t stays null, so Pop returns null.
            poolQueue.TryDequeue(out t);
            return t;
        }
        /// <summary>
        /// 统计工作
        /// </summary>
        protected void Statistical(T obj)
        {
        }

        /// <summary>
        /// 队列体
        /// </summary>
        protected ConcurrentQueue<T> poolQueue = new ConcurrentQueue<T>();
    }
}
