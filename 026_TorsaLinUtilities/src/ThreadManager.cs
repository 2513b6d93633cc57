/*
 * Keeps a process-wide list of TaskEx background tasks and restarts those that stop. The private
 * constructor of the single instance starts a monitor task running DoWork and registers it with
 * Add. Every three minutes DoWork, holding the list lock, logs the exception of any task that
 * faulted or ran to completion. It then starts a fresh TaskEx from that task's StartMethod when
 * AutoReRun is set and moves the old task to the stopped list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using torsaLin.Logs;
using System.Threading;

namespace TorsaLin.Utilities
{
    /// <summary>
    /// 线程池管理器
    /// </summary>
    public class ThreadManager
    {

        /// <summary>
        /// Built by the static initializer on first use of the type, which also starts the monitor
        /// task.
        /// </summary>
        private static readonly ThreadManager instance = new ThreadManager();
        private List<TaskEx> tasks = new List<TaskEx>();

        public ReadOnlyCollection<TaskEx> RuningTasks
        {
            get
            {
                if (_runingTasks == null)
                {
                    // ReadOnlyCollection wraps the list rather than copying it, so the cached
                    // wrapper keeps showing later additions and removals.
                    _runingTasks = new ReadOnlyCollection<TaskEx>(tasks);
                }
                return _runingTasks;
            }
        }

        private ReadOnlyCollection<TaskEx> _runingTasks = null;

        private List<TaskEx> stopedTask = new List<TaskEx>();

        public ReadOnlyCollection<TaskEx> StopedTask
        {
            get
            {
                if (_stopTasks == null)
                {
                    _stopTasks = new ReadOnlyCollection<TaskEx>(stopedTask);
                }
                return _stopTasks;
            }
        }


        private ReadOnlyCollection<TaskEx> _stopTasks = null;


        public static ThreadManager Instance
        {
            get
            {
                return instance;
            }
        }

        private ThreadManager()
        {
            StartCheckThreadStutes();

        }

        /// <summary>
        /// 每个3分钟检测 线程是否正常   异常是否终止
        /// </summary>
        protected void StartCheckThreadStutes()
        {
            TaskEx task = new TaskEx(this.DoWork) { ThreadName = "ThreadManager管理线程", StartTime = System.DateTime.Now, AutoReRun = true };
            task.Start();
            this.Add(task);
        }

        protected void DoWork()
        {
            while (true)
            {
            TaskEx tt;
            List<TaskEx> restarted = new List<TaskEx>();
            lock (tasks)
            {
                foreach (var item in tasks)
                {
                    // A task in the Canceled state matches neither test and stays in the list.
                    if (item.IsFaulted || item.Status == TaskStatus.RanToCompletion)
                    {
                        if (item.Exception != null)
                        {
                            string exception = item.Exception.ToString();
                            LogProvider.Create().Write(EventType.M_ERROR, "线程管理检测到线程异常退出::" + exception);
                        }
                        if (item.StartMethod != null && item.AutoReRun)
                        {
                            // Uses the one-argument constructor, so the replacement carries the
                            // old body, name and AutoReRun flag but no CancellationTokenSource;
                            // the log line shows the original StartTime.
                            tt = new TaskEx(item.StartMethod) { StartTime = System.DateTime.Now, ThreadName = item.ThreadName, AutoReRun = item.AutoReRun };
                            tt.Start();
                            // Replacements are added only after the loops, because adding to tasks
                            // while enumerating it would throw.
                            restarted.Add(tt);
                            LogProvider.Create().Write(EventType.M_INFO, "运行异常停止的线程已经重新启动::" + tt.ThreadName + "  " + item.StartTime);
                        }

                        stopedTask.Add(item);
                    }
                }
                foreach (var item in stopedTask)
                {
                    if (tasks.Contains(item))
                    {
                        tasks.Remove(item);
                    }

                }
                foreach (var item in restarted)
                {
                    // Add takes the same lock again, which works because lock is re-entrant on the
                    // same thread.
                    Add(item);
                }
            }
            // 1000 * 60 * 3 = 180000 ms, so a stopped task can stay down for up to three minutes
            // before it is restarted.
            Thread.Sleep(1000 * 60 * 3);
            }
        }

        public void Add(TaskEx task)
        {
            lock (tasks)
            {
                tasks.Add(task);
            }
        }

    }
}
