/*
 * Generic object pool over a BaseQueue. The constructor caps the queue and pre-fills it with
 * initPoolSize new objects. Pop hands one out, or creates a fresh one when the queue yields null.
 * GaveBack or the untyped Push returns objects, which are not reset.
 */
using System.Collections.Generic;

namespace TorsaLin.Utilities.Pool
{
    public class BasePool<T> : IPool where T : class, new()
    {
        private TorsaLin.Utilities.Queue.BaseQueue<T> queue = new Queue.BaseQueue<T>();
        public BasePool(int initPoolSize = 1000, int maxCount = int.MaxValue - 1000, bool OutOfMaxPrintDelInfo = true)
        {
            queue.MaxQueue = maxCount;
            queue.OutOfMaxPrintDelInfo = OutOfMaxPrintDelInfo;
            for (int i = 0; i < initPoolSize; i++)
            {
                queue.Push(new T());
            }
        }
        public int PoolCount
        {
            get
            {
                return queue.QueueCount;
            }
        }
        public void GaveBack(T obj)
        {
            queue.Push(obj);
        }

        public T Pop()
        {
            var t = queue.Pop();
            return t == null ? new T() : t;
        }

        public void Push(object bakcObject)
        {
            // A non-T argument makes the cast throw InvalidCastException.
            GaveBack((T)bakcObject);
        }
    }
}
