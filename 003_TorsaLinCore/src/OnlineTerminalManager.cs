/*
 * Keeps the in-memory table of online terminals keyed by terminal code, and sends an on/off-line
 * notice to SyncDataInteractiveSendBuffer when a terminal is added or removed. Every method that
 * touches the dictionary guards it with LockObject. Delete queues a logout record, drops the
 * entry, closes a TCP socket and writes a log line. The constructor starts a background task whose
 * loop runs DefandQueue, which deletes terminals idle for three Activity periods and then waits
 * out the rest of one Activity period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using TorsaLin.API.Protocols.Entitys;
using torsaLin.Logs;
using TorsaLin.Core.SyncInteractive;
using TorsaLin.DataProvider.Buffer;
using TorsaLin.Entities.DataEntities;
using TorsaLin.Utilities;
using System.Globalization;
namespace TorsaLin.Core
{
    public class OnlineTerminalManager : ITerminalObjectQueue
    {
        /// <summary>
        /// Created when the type is initialized, so the maintenance task is running once Instance
        /// is read; any other instance made through the public constructor starts its own task as
        /// well.
        /// </summary>
        private static readonly OnlineTerminalManager instance = new OnlineTerminalManager();

        protected object LockObject = new object();

        /// <summary>
        /// 在线终端集合
        /// </summary>
        protected Dictionary<uint, TerminalEntity> TerminalCollenction { get; set; }

        /// <summary>
        /// Creates the dictionary with capacity count only if none exists; the constructor already
        /// creates one, so on a constructed instance this leaves the table as it is and returns
        /// true.
        /// </summary>
        public bool Init(int count, Action<uint> terminalCode)
        {
            if (TerminalCollenction == null)
                TerminalCollenction = new Dictionary<uint, TerminalEntity>(count);
            return true;
        }


        /// <summary>
        /// 增加上线终端
        /// </summary>
        /// <param name="terminal"></param>
        /// <returns></returns>
        public bool Push(TerminalEntity terminal)
        {
            lock (LockObject)
            {
                // A code already online is replaced even when the table is full, so only new codes
                // count against MaxTerminalCount; e.g. with a limit of 1000 and 1000 entries, a
                // new code returns false and sends no notice, while a known code is replaced and
                // returns true.
                if (TerminalCollenction.ContainsKey(terminal.TerminalCode))
                {
                    TerminalCollenction[terminal.TerminalCode] = terminal;
                }
                else
                {
                    if (TerminalCollenction.Count >= CoreConfig.Create().MaxTerminalCount)
                    {
                        return false;
                    }
                    TerminalCollenction.Add(terminal.TerminalCode, terminal);
                }
            }
            // The online notice is pushed after the lock is released, and it goes out for a
            // replacement as well as for a new entry.
            SyncDataInteractiveSendBuffer buffer = SyncDataInteractiveSendBuffer.Instance;
            var asyncEntity = new TerminalOnOffLine
            {
                DataTime = DateTime.Now,
                TerminalCodes = new List<uint>() { terminal.TerminalCode },
                MSGSEQ = 60075,
            };
            buffer.Push(asyncEntity, null);
            return true;


        }

        /// <summary>
        /// 更新终端属性
        /// </summary>
        /// <param name="entity"></param>
        public void Update(TerminalEntity entity)
        {
            // An unknown code is ignored rather than added, so Update cannot get past the
            // MaxTerminalCount check in Push.
            lock (LockObject)
            {
                if (TerminalCollenction.ContainsKey(entity.TerminalCode))
                {
                    TerminalCollenction[entity.TerminalCode] = entity;
                }
            }
        }

        /// <summary>
        /// 删除终端
        /// </summary>
        /// <param name="terminalcode"></param>
        public void Delete(uint terminalcode)
        {
            // The lookup and the removal take the lock separately; everything after this uses the
            // entry read here. An unknown code returns before any record or notice, so a second
            // Delete after the first has removed the code does nothing.
            TerminalEntity terminal = Find(terminalcode);
            if (terminal == null) return;
            {
                try
                {
                    {

                        // The logout record is queued before removal; if queuing throws, the catch
                        // below logs it and the terminal stays in the table, so the next
                        // DefandQueue pass tries again.
                        var loginstatus = new TerminalLoginStatusEntity
                        {
                            TerminalCode = terminalcode,
                            Status = 0,
                            GUID = terminal.LoginGUID
                        };
                        LoginExecuteBuffer.Create().Push(loginstatus);
                        lock (LockObject)
                        {
                            //在线列表移除
                            TerminalCollenction.Remove(terminalcode);
                        }
                        //关闭连接
                        if (terminal.CurrentSocket != null)
                        {
                            // Only TCP sockets are closed here; a socket of any other protocol is
                            // left open. SocketException and ObjectDisposedException from Close
                            // are swallowed, so an already closed socket still lets the offline
                            // notice and log go out.
                            if (terminal.CurrentSocket.ProtocolType == ProtocolType.Tcp)
                            {
                                try
                                {
                                    terminal.CurrentSocket.Close();
                                }
                                catch (SocketException)
                                {
                                }
                                catch (ObjectDisposedException)
                                {
                                }
                            }

                        }
                        SyncDataInteractiveSendBuffer buffer = SyncDataInteractiveSendBuffer.Instance;
                        var asyncEntity = new TerminalOnOffLine
                        {
                            DataTime = DateTime.Now,
                            TerminalCodes = new List<uint>() { terminalcode },
                            MSGSEQ = 60076,
                        };
                        buffer.Push(asyncEntity, null);
                        LogProvider.Create().Write(EventType.Information, "终端" + terminalcode.ToString(CultureInfo.InvariantCulture) + "下线.");
                    }


                }
                catch (Exception ex)
                {
                    // Any other failure is logged with the full exception text, and the steps
                    // after the failing one, such as the offline notice, are skipped.
                    LogProvider.Create().Write(EventType.Exception, "清除终端下线记录失败: " + ex);
                }
            
            }

            
        }

        /// <summary>
        /// 根据终端编号查找终端
        /// </summary>
        /// <param name="terminalcode"></param>
        /// <returns></returns>
        public TerminalEntity Find(uint terminalcode)
        {
            TerminalEntity terminal = null;

            lock (LockObject)
            {
                TerminalCollenction.TryGetValue(terminalcode, out terminal);
            }

            return terminal;
        }

        /// <summary>
        /// 查找所有在线终端
        /// </summary>
        /// <returns></returns>
        public IEnumerable<TerminalEntity> FindAll()
        {
            // Returns an array copied under the lock, so callers can enumerate it while other
            // threads push or delete.
            lock (LockObject) { return TerminalCollenction.Values.ToArray(); }
        }

        public bool IsRunning { get; protected set; }

        public static ITerminalObjectQueue Instance
        {
            get { return instance; }
        }



        public OnlineTerminalManager()
        {
            IsRunning = true;
            if (TerminalCollenction == null)
                TerminalCollenction = new Dictionary<uint, TerminalEntity>(CoreConfig.Create().MaxTerminalCount);//允许的最大在线终端数量

            TaskEx task = new TaskEx(TerminalOnlineManager)
                              {
                    StartTime = DateTime.Now,
                    ThreadName = "OnlineTerminalManager 终端在线状态维护,不存在则删除",
                    AutoReRun=true,//是否循环
                                                  };
            task.Start();
            ThreadManager.Instance.Add(task);
        }

        private void TerminalOnlineManager()
        {
            while (IsRunning)
            {
                DefandQueue();
            }
        }


        private void DefandQueue()
        {
            DateTime startTime = DateTime.Now;
            var deleteTerminal = new List<uint>();
            // A terminal is stale once its last send or receive is at least Activity * 3 seconds
            // old; e.g. with Activity 30, a terminal last heard 90 or more seconds ago is
            // selected. The lazy Where query is run by AddRange while the lock is still held.
            lock (LockObject)
            {
                //寻找要删除的终端
                var selectcollection = TerminalCollenction.ToArray().Where
                    (
                        t => t.Value.LastReciveOrSendTime.AddSeconds(CoreConfig.Create().OptionConfig.Activity * 3) <= DateTime.Now
                    );

                //获取待删除终端的终端编号
                deleteTerminal.AddRange(selectcollection.Select(terminalEntity => terminalEntity.Value.TerminalCode));

            }

            // Deletion runs after the lock is released; Delete takes the lock itself, so socket
            // closing and logging happen outside this critical section.
            foreach (var i in deleteTerminal)
            {
                Delete(i);
            }
            // Waits out what is left of one Activity period counted from the start of the pass;
            // e.g. Activity 30 and a 2-second pass sleep 28 seconds. A pass longer than the period
            // skips the sleep, and the next pass starts at once.
            TimeSpan span = startTime.AddSeconds(CoreConfig.Create().OptionConfig.Activity) - DateTime.Now;
            if (span.TotalMilliseconds > 0)
                Thread.Sleep((int)span.TotalMilliseconds);
        }

        public void DeleteAll()
        {
            KeyValuePair<uint, TerminalEntity>[] items;
            lock (LockObject)
            {
                // The snapshot is needed because Delete removes entries; removing while
                // enumerating the dictionary itself would throw InvalidOperationException.
                items = this.TerminalCollenction.ToArray();
            }
            foreach (var item in items)
            {
                Delete(item.Key);
            }
        }
    }
}
