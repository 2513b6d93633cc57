/*
 * Real-time frames queue here and one worker follows each terminal's alarm type: when a terminal
 * reports an alarm other than the one it had, the alarm it had is closed (Operation 2, its end
 * time) and the new one opened (Operation 1); when it reports no alarm (0) again, the open one is
 * closed. The rows go to AlarmBuffer, which writes them to the database.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using torsaLin.Logs;
using TorsaLin.DataProvider.Buffer;
using TorsaLin.Entities.DataEntities;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Queue;

namespace TorsaLin.Core.AlarmFault
{
    /// <summary>
    /// 终端报警缓冲区
    /// </summary>
    public class TerminalAlarmBuffer
    {
        private static readonly TerminalAlarmBuffer instance = new TerminalAlarmBuffer();

        public static TerminalAlarmBuffer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 等待处理的实时数据
        /// </summary>
        internal BaseQueue<RealtimeUpEntity> realQueue = new BaseQueue<RealtimeUpEntity>();

        /// <summary>
        /// 终端当前未结束的报警 [终端编号, 报警]
        /// </summary>
        private readonly Dictionary<uint, TerminalAlarmStatus> openAlarms = new Dictionary<uint, TerminalAlarmStatus>();

        protected TerminalAlarmBuffer()
        {
            TaskEx task = new TaskEx(AlarmWork)
            {
                AutoReRun = true,
                StartTime = DateTime.Now,
                ThreadName = "TerminalAlarmBuffer ,终端报警处理线程"
            };
            task.Start();
            ThreadManager.Instance.Add(task);
        }

        /// <summary>
        /// 压入实时数据
        /// </summary>
        /// <param name="entity"></param>
        public void Push(RealtimeUpEntity entity)
        {
            realQueue.Push(entity);
        }

        private void AlarmWork()
        {
            while (true)
            {
                try
                {
                    var entity = realQueue.Pop();
                    if (entity == null)
                    {
                        Thread.Sleep(5);
                        continue;
                    }
                    Process(entity);
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Error, ex);
                }
            }
        }

        private void Process(RealtimeUpEntity entity)
        {
            TerminalAlarmStatus open;
            openAlarms.TryGetValue(entity.TerminalCode, out open);
            if (open != null && open.AlarmType == entity.AlarmType)
            {
                return;
            }
            if (open != null)
            {
                openAlarms.Remove(entity.TerminalCode);
                AlarmBuffer.Create().Push(new TerminalAlarmStatus
                {
                    TerminalCode = open.TerminalCode,
                    AlarmType = open.AlarmType,
                    BeginTime = open.BeginTime,
                    EndTime = entity.TravelTime,
                    Operation = 2
                });
            }
            if (entity.AlarmType != 0)
            {
                open = new TerminalAlarmStatus
                {
                    TerminalCode = entity.TerminalCode,
                    AlarmType = entity.AlarmType,
                    BeginTime = entity.AlarmBeginTime == DateTime.MinValue ? entity.TravelTime : entity.AlarmBeginTime,
                    Operation = 1
                };
                openAlarms[entity.TerminalCode] = open;
                AlarmBuffer.Create().Push(open);
            }
        }
    }
}
