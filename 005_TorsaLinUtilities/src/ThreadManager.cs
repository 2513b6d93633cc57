/*
 * Keeps one shared supervisor that watches the worker tasks handed to it. Creating the singleton
 * starts an endless loop task that, every three minutes and while holding a lock on the running
 * list, logs faulted tasks, starts fresh copies of finished tasks marked AutoReRun, and moves
 * every finished task to the stopped list. Both lists are exposed through read-only wrappers over
 * the live lists.
 */
namespace TorsaLin.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Threading.Tasks;
    using torsaLin.Logs;

    public class ThreadManager
    {
        private List<TaskEx> tasks = new List<TaskEx>();
        private ReadOnlyCollection<TaskEx> _runingTasks = null;

        public System.Collections.ObjectModel.ReadOnlyCollection<TaskEx> RuningTasks
        {
            get
            {
                // Created once, on first read. The wrapper shares the list rather than copying it,
                // so later adds and removals show through.
                if (this._runingTasks == null) { this._runingTasks = new System.Collections.ObjectModel.ReadOnlyCollection<TaskEx>(this.tasks); }
                return this._runingTasks;
            }
        }

        private List<TaskEx> stopedTask = new List<TaskEx>();
        private ReadOnlyCollection<TaskEx> _stopTasks = null;

        public System.Collections.ObjectModel.ReadOnlyCollection<TaskEx> StopedTask
        {
            get
            {
                if (this._stopTasks == null) { this._stopTasks = new System.Collections.ObjectModel.ReadOnlyCollection<TaskEx>(this.stopedTask); }
                return this._stopTasks;
            }
        }

        /// <summary>
        /// Static readonly initialisation runs the private constructor once, which also starts the
        /// supervisor loop.
        /// </summary>
        private static readonly ThreadManager instance = new ThreadManager();

        public static ThreadManager Instance
        {
            get
            {
                return instance;
            }
        }

        private ThreadManager() 
        {
            this.StartCheckThreadStutes();
        }

        /// <summary>
        /// 启动对线程的状态监视。
        /// </summary>
        protected void StartCheckThreadStutes()
        {
            // The supervisor registers itself in the running list like any worker.
            var task = new TaskEx(new Action(this.CycleCheckTasks)) { ThreadName = "ThreadManager管理线程", StartTime= DateTime.Now, AutoReRun=true };
            task.Start();
            this.Add(task);
        }

        /// <summary>
        /// 循环检测线程状态
        /// </summary>
        protected void CycleCheckTasks()
        {
            // This loop never exits; each pass ends with DoWork's three-minute sleep.
            while (true)
            {
                this.DoWork();
            }
        }

        /// <summary>
        /// 检测指定的线程：记录线程异常(记入日志)；重新启动被标记的线程；清理线程管理器测试队列；
        /// </summary>
        protected void DoWork()
        {
            lock (tasks)
            {
                foreach (var task in tasks.ToArray()) // ToArray() 创建原线型列表的副本，以方便在循环中删除不需要的元素
                {
                    // Canceled or still-running tasks match neither test and stay in the running
                    // list.
                    if (task.IsFaulted || task.Status==TaskStatus.RanToCompletion)
                    {
                        if (task.Exception != null)
                        {
                            torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.error, "线程管理检测到线程异常退出::" + task.Exception);
                        }

                        if (task.StartMethod != null && task.AutoReRun)
                        {
                            // A finished Task cannot be started again, so a new TaskEx is built
                            // from the same start method. It is added to the running list during
                            // the scan, which the ToArray copy tolerates.
                            TaskEx taskx = new TaskEx(task.StartMethod) { StartTime = DateTime.Now, ThreadName = task.ThreadName, AutoReRun = task.AutoReRun };//重新创建线程任务以防止运行中的线程
                            taskx.Start();
                            this.Add(taskx);
                            torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.note, "运行异常停止的线程已经重新启动::" + taskx.ThreadName+"  "+task.StartTime );
                        }

                        stopedTask.Add(task);
                    }
                }

                // Removal waits until the scan ends. Every stopped task recorded so far is checked
                // on each pass, and Contains skips the ones already removed.
                foreach (var item in this.stopedTask)
                {
                    if (tasks.Contains(item)) { tasks.Remove(item); }
                }
            }

            // 1000*60*3 = 180000 ms. The sleep comes after the lock is released, so the list is
            // not held during the wait.
            System.Threading.Thread.Sleep(1000*60*3);//线程休眠3分钟
        }


        /// <summary>
        /// Add only records the task and does not start it. The supervisor checks it on its next
        /// pass.
        /// </summary>
        public void Add(TaskEx task)
        {
            lock (this.tasks)
            {
                this.tasks.Add(task);
            }
        }

    }
}
