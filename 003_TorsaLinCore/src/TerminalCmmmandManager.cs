/*
 * Keeps the commands sent to terminals that still await a reply, grouped by terminal code in one
 * list per terminal. Creating the singleton starts a maintenance thread that every CheckTime
 * seconds drops commands sent 8 or more seconds ago. AddCommand appends to a terminal's list, and
 * RemoveCommandBySEQ takes out and returns the commands matching a reply's SEQ. The dictionary is
 * guarded by a lock on itself and each list by a lock on the list, so list work can run without
 * holding the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorsaLin.Utilities;
namespace TorsaLin.Core
{
    /// <summary>
    /// 指令管理器
    /// 发送到终端指令管理
    /// 指令发送管理
    /// </summary>
    public class TerminalCmmmandManager
    {
        private static readonly TerminalCmmmandManager instance = new TerminalCmmmandManager();
        /// <summary>
        /// Starting capacity comes from the configured maximum terminal count; lists are created on
        /// first use and never removed, even when empty.
        /// </summary>
        Dictionary<uint, List<CommandEntity>> commands = null;

        private TerminalCmmmandManager()
        {
            Initalize();
        }

        public static TerminalCmmmandManager Instance
        {
            get
            {
                return instance;
            }
        }
        bool _IsRunning;
        public bool IsRunning { get { return _IsRunning; } protected set { _IsRunning = value; } }
        /// <summary>
        /// 初始化
        /// </summary>
        protected void Initalize()
        {
            // IsRunning must be true before the thread starts or CheckCommands would exit at once;
            // setting it false ends the loop after the current sleep.
            IsRunning = true;
            if (commands == null)
            {
                commands = new Dictionary<uint, List<CommandEntity>>(CoreConfig.Create().MaxTerminalCount);
            }
            TaskEx task = new TaskEx(CheckCommands)
            {
                StartTime = DateTime.Now,
                ThreadName = "TerminalCmmmandManager 终端命令维护线程,",
                AutoReRun = true
            };
            task.Start();
            ThreadManager.Instance.Add(task);
        }
        /// <summary>
        /// Read on every cycle and multiplied by 1000 for Thread.Sleep, so 10 gives a 10000 ms
        /// pause; a negative value makes Thread.Sleep throw.
        /// </summary>
        int checkTime = 10;
        /// <summary>
        /// 检查命令的间隔时间. 单位：秒 默认10秒检查一次
        /// </summary>
        public int CheckTime
        {
            get
            {
                return checkTime;
            }
            set
            {
                checkTime = value;
            }
        }
        public Dictionary<uint, List<CommandEntity>> Commands
        {
            get
            {
                return commands;
            }
            set
            {
                commands = value;
            }
        }
        protected void CheckCommands()
        {
            while (IsRunning)
            {
                CycleCheck();
                System.Threading.Thread.Sleep(CheckTime * 1000);
            }
        }
        protected virtual void CycleCheck()
        {
            KeyValuePair<uint, List<CommandEntity>>[] arry;
            lock (commands)
            {
                // The snapshot lets each list be cleaned while the dictionary lock is released, so
                // AddCommand is not held up by the whole sweep.
                arry = commands.ToArray();
            }
            foreach (var o in arry)
            {
                if (o.Value != null)
                {
                    lock (o.Value)
                    {
                        RemoveTimeOutEntity(o.Value);
                    }
                }
            }
        }
        /// <summary>
        /// 移除 超时的指令
        /// </summary>
        /// <param name="val"></param>
        private void RemoveTimeOutEntity(List<CommandEntity> list)
        {
            // The 8-second timeout is fixed and separate from CheckTime, so with the default
            // 10-second interval a command can stay up to about 18 seconds; enumerating a copy
            // lets the loop remove from the real list.
            var timeOuts = list.ToArray().Where(p => p.LastSendTime.AddSeconds(8) <= DateTime.Now); //默认8秒超时
            foreach (var o in timeOuts)
            {
                list.Remove(o);
            }
        }

        /// <summary>
        /// 添加命令
        /// </summary>
        /// <param name="teriminalCode"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public bool AddCommand(uint teriminalCode, CommandEntity cmd)
        {
            List<CommandEntity> val;
            lock (commands)
            {
                if (commands.TryGetValue(teriminalCode, out val))
                {
                    // The existing list is locked because CycleCheck and RemoveCommandBySEQ change
                    // lists while holding only the list lock; both branches return true.
                    lock (val)
                    {
                        val.Add(cmd);
                    }
                    return true;
                }
                else
                {
                    val = new List<CommandEntity>();
                    val.Add(cmd);
                    commands.Add(teriminalCode, val);
                    return true;
                }
            }
        }
        /// <summary>
        ///  根据 终端气候 SEQ 移除指令,并返回已经移除的（终端可能会发生多条应答， 但是发送时仅需要一届移除， 不然后面的移除发送判定就是空值）
        /// </summary>
        /// <param name="teriminalCode">终端</param>
        /// <param name="seq">指令SEQ</param>
        /// <returns></returns>
        public List<CommandEntity> RemoveCommandBySEQ(uint teriminalCode, byte seq)
        {
            // Returns null when the terminal has no list and an empty list when nothing matches;
            // every command with the SEQ is removed, so two pending commands with SEQ 5 are both
            // returned.
            List<CommandEntity> outs = null;
            List<CommandEntity> val;
            if (TryGetCommands(teriminalCode, out val))
            {
                lock (val)
                {
                    // The int SEQ stored by Process and ProcessCommon is compared with the byte
                    // seq, so only stored values from 0 to 255 can ever match.
                    var v = val.ToArray().Where(p => p.SEQ == seq);
                    outs = v.ToList();
                    outs.ForEach(o => val.Remove(o));
                }
            }
            return outs;
        }

        public bool TryGetCommands(uint teriminalCode, out List<CommandEntity> val)
        {
            // Takes the dictionary lock only for the lookup; the caller must lock the returned
            // list before changing it.
            lock (commands) return commands.TryGetValue(teriminalCode, out val);
        }

    }
}
