/*
 * Queues incoming entities and drains them on a background loop into database writes. Push adds
 * items under a lock on the queue. The loop started by the constructor dequeues one item at a time
 * and sleeps 5 ms when the queue is empty. For TerminalAlarmStatus items it fills CARID from the
 * bound-car cache, then writes through DbProvider (Operation 1) or updates (Operation 2); other
 * entity types are dequeued and dropped. Exceptions are logged so the loop keeps running while
 * IsRunning is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TorsaLin.DataProvider.Cache;
using TorsaLin.Entities.DataEntities;
using torsaLin.Logs;
using TorsaLin.Utilities;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.DataProvider.Buffer
{
    /// <summary>
    /// 后台自动更新平台报警记录缓冲区
    /// </summary>
    public class AlarmBuffer : IBackWoker
    {
        /// <summary>
        /// 成员
        /// </summary>
        private static AlarmBuffer _instance;
        /// <summary>
        /// Shared by callers of Push and by the background loop, so every access locks on it. The
        /// capacity of 2000 is only a starting size; the queue grows past it.
        /// </summary>
        private readonly Queue<BaseDataEntity> _baseDataEntities;
        /// <summary>
        /// 获取以创建的实例
        /// </summary>
        /// <returns></returns>
        public static AlarmBuffer Create()
        {
            return _instance ?? (_instance = new AlarmBuffer());
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AlarmBuffer()
        {
            // Set before the loop starts so that the first check in Cictyl passes. Setting it to
            // false later ends the loop after the current pass.
            IsRunning = true;
            if (_baseDataEntities == null)
                _baseDataEntities = new Queue<BaseDataEntity>(2000);
            // Each constructed instance starts its own drain loop over its own queue.
            Task.Factory.StartNew(Cictyl);
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return "后台自动更新平台报警记录缓冲区"; }
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return "后台自动更新DBC后台自动更新平台报警记录缓冲区"; }
        }

        /// <summary>
        /// 运行中
        /// </summary>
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
        /// <param name="entity"></param>
        public bool Push(BaseDataEntity entity)
        {
            // A null entity is ignored, but the method still returns true.
            if (entity != null)
                lock (_baseDataEntities)
                    _baseDataEntities.Enqueue(entity);
            return true;
        }

        /// <summary>
        /// 具体
        /// </summary>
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

        /// <summary>
        /// 操作
        /// </summary>
        private void DoWork()
        {
            BaseDataEntity et = null;
            lock (_baseDataEntities)
                if (_baseDataEntities.Count > 0)
                    et = _baseDataEntities.Dequeue();
            // An empty queue yields a 5 ms pause, which keeps the loop from spinning at full
            // speed.
            if (et == null)
            {
                Thread.Sleep(5);
                return;
            }
            try
            {
                if (et is TerminalAlarmStatus)
                {
                    var alarm = (TerminalAlarmStatus)et;
                    // If the terminal code has no binding, CARID keeps whatever value it already
                    // had.
                    if (DataCacheControler.Create().BndCarContactsCache.BindinfoDictionary.ContainsKey(alarm.TerminalCode))
                    {
                        alarm.CARID = (long)DataCacheControler.Create().BndCarContactsCache.BindinfoDictionary[alarm.TerminalCode].Carid;
                    }
                    // The list holds one item. An alarm whose Operation is neither 1 nor 2
                    // produces two empty lists, and both are still passed to DbProvider.
                    var curentList = new List<TerminalAlarmStatus>(new[] { alarm });
                    //新增记录
                    var addList = curentList.Where(p => p != null && p.Operation == 1).Cast<BaseDataEntity>().ToList();
                    DbProvider.Create().Write(addList);
                    //更新记录
                    var updateList = curentList.Where(p => p != null && p.Operation == 2).Cast<BaseDataEntity>().ToList();
                    DbProvider.Create().Update(updateList);
                }
            }
            catch (Exception ex)
            {
                // The dequeued item is not put back when this happens, so it is only recorded in
                // the log.
                LogProvider.Create().Write(EventType.Critical, ex);
            }
        }
    }
}
