/*
 * Extends Task so that a finished or faulted task can be rebuilt. Each constructor stores the body
 * as a parameterless StartMethod, wrapping an Action<object> in a closure over its state, and
 * keeps the CancellationTokenSource whose token it passes to the base Task. ThreadManager reads
 * ThreadName, StartTime and AutoReRun when it restarts a task; CheckStopTIme is only stored. The
 * constructors do not start the task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TorsaLin.Utilities
{
    public class TaskEx : Task
    {

        public TaskEx(Action action) : base(action)
        {
            this.StartMethod = action;
        }

        /// <summary>
        /// The closure captures state here once, so a task rebuilt from StartMethod runs with the
        /// same state object.
        /// </summary>
        public TaskEx(Action<object> action, object state) : base(action, state) { this.StartMethod = () => action(state); }

        public TaskEx(Action action, CancellationTokenSource cancellationToken) : base(action, cancellationToken.Token)
        {
            this.StartMethod = action;
            this.CanToKen = cancellationToken;
        }

        public TaskEx(Action<object> action, object state, CancellationTokenSource cancellationToken) : base(action, state, cancellationToken.Token)
        {
            this.StartMethod = () => action(state);
            this.CanToKen = cancellationToken;
        }



        private string _ThreadName;

        /// <summary>
        /// 描述
        /// </summary>
        public string ThreadName
        {
            get { return _ThreadName; }
            set { _ThreadName = value; }
        }


        private DateTime _StartTime;

        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        private DateTime _CheckStopTIme;

        public DateTime CheckStopTIme
        {
            get { return _CheckStopTIme; }
            set { _CheckStopTIme = value; }
        }


        private bool _autoReRun;

        public bool AutoReRun
        {
            get { return _autoReRun; }
            set { _autoReRun = value; }
        }


        private Action _startMethod;

        public Action StartMethod
        {
            get { return _startMethod; }
            // The setter is protected, so only these constructors or a subclass can replace the
            // body that a restart would run.
            protected set { _startMethod = value; }
        }

        private CancellationTokenSource _canceltoKen;

        public CancellationTokenSource CanToKen
        {
            get { return _canceltoKen; }
            protected set { _canceltoKen = value; }
        }
    }
}
