/*
 * Checks incoming protocol entities with SourceDataValidity and keeps those that pass in a
 * thread-safe FIFO queue for a parser to drain. Rejected entities are never queued; only a warning
 * with their Vin and TravelTime is logged.
 */
using System.Collections.Concurrent;
using torsaLin.Logs;

namespace TorsaLin.Forward.InAccess
{
    public class SourceDataEntityQueueDispath
    {
        private SourceDataValidity sourceDataValidity = new SourceDataValidity();

        public int WaitParseCount { get { return WaitParseQueue.Count; } }

        public ConcurrentQueue<BaseExchangeProtocolEntity> WaitParseQueue { get => waitParseQueue; }
        private ConcurrentQueue<BaseExchangeProtocolEntity> waitParseQueue = new ConcurrentQueue<BaseExchangeProtocolEntity>();

        public void Push(BaseExchangeProtocolEntity ent)
        {
            if (sourceDataValidity.CheckValidity(ent))
            {
                WaitParseQueue.Enqueue(ent);
            }
            else
            {
                LogProvider.Create().Write(EventType.Warring, string.Format("incom输入数据检查不通过Vin:{0},时间:{1}", ent.Vin, ent.TravelTime));
            }
        }

        /// <summary>
        /// When the queue is empty, TryDequeue leaves ent at null, so callers must check the result
        /// before using it.
        /// </summary>
        public BaseExchangeProtocolEntity Pop()
        {
            BaseExchangeProtocolEntity ent = null;
            WaitParseQueue.TryDequeue(out ent);
            return ent;
        }
    }
}
