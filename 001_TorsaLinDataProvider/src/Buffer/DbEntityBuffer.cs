/*
 * AlarmBuffer's pattern for the buffers that hand their rows to the database: Push queues a row,
 * a background task takes the queued rows and writes them through DbProvider.Write, and sleeps
 * 5 ms when there are none.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using torsaLin.Logs;
using TorsaLin.Utilities;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.DataProvider.Buffer
{
    /// <summary>
    /// 后台写数据库缓冲区
    /// </summary>
    public abstract class DbEntityBuffer : IBackWoker
    {
        private readonly Queue<BaseDataEntity> _baseDataEntities = new Queue<BaseDataEntity>(2000);

        protected DbEntityBuffer()
        {
            IsRunning = true;
            Task.Factory.StartNew(Cictyl);
        }

        public abstract string Name { get; }

        public abstract string Description { get; }

        public bool IsRunning { get; set; }

        /// <summary>
        /// 实时缓存数
        /// </summary>
        public int BufferSize
        {
            get { lock (_baseDataEntities) { return _baseDataEntities.Count; } }
        }

        /// <summary>
        /// 压入
        /// </summary>
        public bool Push(BaseDataEntity entity)
        {
            if (entity != null)
                lock (_baseDataEntities)
                    _baseDataEntities.Enqueue(entity);
            return true;
        }

        private void Cictyl()
        {
            while (IsRunning)
            {
                try
                {
                    DoWork();
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Critical, ex);
                }
            }
        }

        private void DoWork()
        {
            List<BaseDataEntity> entities;
            lock (_baseDataEntities)
            {
                entities = new List<BaseDataEntity>(_baseDataEntities);
                _baseDataEntities.Clear();
            }
            if (entities.Count == 0)
            {
                Thread.Sleep(5);
                return;
            }
            if (!DbProvider.Create().Write(entities))
                LogProvider.Create().Write(EventType.Error, string.Format("{0}:{1}条写入数据库失败", Name, entities.Count));
        }
    }
}
