/*
 * Measures an events-per-second rate over repeating intervals. Callers add to a shared counter
 * with AddValue from any thread. Start creates a System.Timers.Timer that fires every Interval
 * seconds and calls ImmediateCounter. ImmediateCounter swaps the counter to zero, divides the old
 * count by the seconds since the previous reset, and then calls PerfmonAction. Counters attached
 * with AppendPerfmonInfo are reset on the same tick, so one timer drives several of them.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Timers;

namespace TorsaLin.Forward.Core
{
    /// <summary>
    /// 统计计数
    /// </summary>
    public class PerfmonInfo : IDisposable
    {
        /// <summary>
        /// 过去时间间隔时间
        /// </summary>
        /// <param name="interval">s为单位</param>
        public PerfmonInfo(double interval = 5)
        {
            Interval = interval;
        }

        /// <summary>
        /// 测试间隔，单位秒
        /// </summary>
        public double Interval
        {
            get; set;
        }

        /// <summary>
        /// 开始统计
        /// </summary>
        public void Start()
        {
            if (!IsRuning)
            {
                _timer = new System.Timers.Timer();
                // Interval is in seconds and the timer wants milliseconds, so 5 becomes 5000; zero
                // or a negative value is rejected by the timer.
                _timer.Interval = Interval * 1000;

                _timer.Elapsed += TimerElapsed;
                _timer.Start();
                IsRuning = true;
                // The measuring start is reset here so the first rate covers only the time since
                // Start.
                _sendStartTime = DateTime.Now;
            }

        }

        /// <summary>
        /// 附加
        /// </summary>
        public void AppendPerfmonInfo(PerfmonInfo perinfo)
        {
            // An attached counter is reset from this counter's timer tick rather than by a timer
            // of its own.
            appendPerfmonInfo.Add(perinfo);
        }

        /// <summary>
        /// 清出附加
        /// </summary>
        public void ClearAppendPerfmonInfo()
        {
            PerfmonInfo info;
            // The bag is emptied by taking items until none remain.
            while (appendPerfmonInfo.TryTake(out info))
            {

            }
        }


        /// <summary>
        /// 测试点名称
        /// </summary>
        public string Name
        {
            get; set;
        }

        /// <summary>
        /// 每秒计数
        /// </summary>
        public double PerformanceValue
        {
            get; protected set;
        }

        /// <summary>
        /// 是否运行状态
        /// </summary>
        public bool IsRuning
        {
            get; protected set;
        }

        /// <summary>
        /// 清零前统计动作
        /// </summary>
        public Action<PerfmonInfo> PerfmonAction
        {
            get;
            set;
        }

        /// <summary>
        /// 计数器
        /// </summary>
        private ConcurrentBag<PerfmonInfo> appendPerfmonInfo = new ConcurrentBag<PerfmonInfo>();

        /// <summary>
        /// 定时 清零
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped while counters are reset so a slow PerfmonAction cannot overlap
            // the next tick, and restarted afterwards so the next interval begins only once this
            // one has finished.
            _timer.Stop();
            ImmediateCounter();
            if (appendPerfmonInfo.Count > 0)
            {
                foreach (var perfmons in appendPerfmonInfo)
                {
                    perfmons.ImmediateCounter();
                }
            }
            _timer.Start();
        }

        /// <summary>
        /// 立刻清零计数
        /// </summary>
        public void ImmediateCounter()
        {
            // Exchange reads and zeroes the count in one atomic step, so values added meanwhile
            // count toward the next interval; 500 counted over 5 seconds gives 100.
            long count = Interlocked.Exchange(ref _valueCount, 0);
            PerformanceValue = (double)count / (DateTime.Now - _sendStartTime).TotalSeconds;
            _sendStartTime = DateTime.Now;
            if (PerfmonAction != null)
            {
                // When reached from a tick, the callback runs on the timer's thread.
                PerfmonAction(this);
            }

        }

        /// <summary>
        /// 用计数值增加
        /// </summary>
        public void AddValue(int val)
        {
            Interlocked.Add(ref _valueCount, val);
        }

        /// <summary>
        /// 处理计数器
        /// </summary>
        private long _valueCount = 0;
        /// <summary>
        /// 计时器
        /// </summary>
        private System.Timers.Timer _timer;
        /// <summary>
        /// 是否Disposed
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// 开始发送时间
        /// </summary>
        private DateTime _sendStartTime = DateTime.Now.AddMonths(1);



        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Stops and releases the timer at most once; later calls only keep the flag set, and a
        /// counter that was never started is just marked disposed.
        /// </summary>
        protected void Dispose(bool diposing)
        {
            if (!_isDisposed && _timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }
            _isDisposed = true;
        }

        #endregion


    }
}
