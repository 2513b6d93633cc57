/*
 * Keeps one process-wide table of terminal statuses, keyed by terminal code, in a concurrent
 * dictionary. Login and logout messages from a sync point reach TerminalOnOffLine, which sends
 * each listed code to UpdateTerminalStatus and then replies to the same sync point through
 * SyncPointManager. UpdateTerminalStatus creates entries for unknown codes and updates known ones.
 * When a terminal goes offline depends on which sync point it is logged into and on
 * TerminalOffLineSecond. Find and the Add overloads read and insert entries directly.
 */
using TorsaLin.API.Protocols;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Concurrent;
namespace TorsaLin.SyncStatus
{

    /// <summary>
    /// 终端管理器。
    /// </summary>
    public class TerminalManager
    {
        /// <summary>
        /// 取得一个实例。
        /// </summary>
        public static TerminalManager Instance
        {
            get { return TerminalManager.instance; }
        }
        /// <summary>
        /// 集合。
        /// 注意：Key=terminalcode.
        /// </summary>
        public ConcurrentDictionary<Int64, TerminalStatus> TerminalCollections
        {
            // Exposes the live dictionary itself, so callers can add or remove entries without
            // going through Add or Delete.
            get { return terminalCollections; }
        }
        /// <summary>
        /// 终端离线判定的延时时间（单位:秒）。
        /// </summary>
        public int TerminalOffLineSecond
        {
            get { return terminalOffLineSecond; }
            // Read on each logout handled by UpdateTerminalStatus, so a change applies to the next
            // logout message; it is doubled there for logouts coming from a different sync point.
            set { terminalOffLineSecond = value; }
        }
        /// <summary>
        /// 移除终端状态。
        /// </summary>
        /// <param name="terminalCode"></param>
        /// <returns></returns>
        private bool Delete(Int64 terminalCode)
        {
            TerminalStatus t;
            // Returns false when the code is not present; the removed value is discarded.
            return TerminalCollections.TryRemove(terminalCode, out t);
        }
        /// <summary>
        /// 查找。
        /// </summary>
        /// <param name="terminalCode"></param>
        /// <returns></returns>
        public TerminalStatus Find(Int64 terminalCode)
        {
            TerminalStatus t;
            // Returns null when the code is not registered, because TryGetValue leaves the out
            // value at its default.
            TerminalCollections.TryGetValue(terminalCode, out t);
            return t;
        }
        /// <summary>
        /// 添加或更新终端状态。
        /// </summary>
        /// <param name="terminal"></param>
        public bool Add(TerminalStatus terminal)
        {
            // TryAdd keeps any entry already stored under the same code and returns false, so an
            // existing status is not replaced here.
            return TerminalCollections.TryAdd(terminal.TerminalCode, terminal);
        }
        public bool Add(uint terminalcode, TerminalStatusEnum status = TerminalStatusEnum.None)
        {
            // The uint code is widened to the Int64 key; only code and status are set, and the
            // sync points and times keep their defaults until UpdateTerminalStatus fills them.
            return TerminalCollections.TryAdd(terminalcode, new TerminalStatus { TerminalCode = terminalcode, Status = status });
        }
        /// <summary>
        /// 终端上下线。
        /// </summary>
        /// <param name="tcpprotocl">BaseProtocol3.</param>
        /// <param name="syncpoint"></param>
        internal void TerminalOnOffLine(BaseTcpProtocolEntity tcpprotocl, SyncPoint syncpoint)
        {
            TerminalOnOffLine et;
            // MSGSEQ selects the action: 0xEAAB marks every listed code as logged in and 0xEAAC as
            // offline, and both then send a TerminalOnOffLineRes echoing the codes, time and user
            // flag back to the same sync point; 0xEAAD and any other value do nothing. The first
            // two cases need the entity to be a TerminalOnOffLine, since the as-cast yields null
            // otherwise.
            switch (tcpprotocl.MSGSEQ)
            {
                case 0xEAAB://14器请求终端登入。
                    et = tcpprotocl as TerminalOnOffLine;
                    UpdateTerminalStatus(et, syncpoint, TerminalStatusEnum.OnLineAndLogined);

                    var onlineRes = new TerminalOnOffLineRes()
                    {
                        TerminalCodes = et.TerminalCodes,
                        DataTime = et.DataTime,
                        UserFlag = et.UserFlag
                    };
                    SyncPointManager.Instance.Send(syncpoint, onlineRes);
                    break;
                case 0xEAAC://14器请求终端登出。
                    et = tcpprotocl as TerminalOnOffLine;
                    UpdateTerminalStatus(et, syncpoint, TerminalStatusEnum.OffLine);
                    var offlineRes = new TerminalOnOffLineRes()
                    {
                        TerminalCodes = et.TerminalCodes,
                        DataTime = et.DataTime,
                        UserFlag = et.UserFlag
                    };
                    SyncPointManager.Instance.Send(syncpoint, offlineRes);
                    break;
                case 0xEAAD://15器返回的终端登入登出应答。
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 更新终端状态。
        /// </summary>
        /// <param name="onoffLine"></param>
        /// <param name="syncpoint"></param>
        /// <param name="onOffLineEnum">动作：登录、下线</param>
        protected virtual void UpdateTerminalStatus(TerminalOnOffLine onoffLine, SyncPoint syncpoint, TerminalStatusEnum onOffLineEnum)
        {
            // A message with no code list changes nothing.
            if (onoffLine.TerminalCodes != null)
            {
                TerminalStatus ts_Old = null;//旧的登录状态，有可能是11器的，有可能自已的。
                foreach (var code in onoffLine.TerminalCodes)
                {
                    ts_Old = null;
                    TerminalCollections.TryGetValue(code, out ts_Old);
                    if (ts_Old != null)
                    {//曾经登录过了。
                        // For a known terminal the receiving sync point is always recorded, but
                        // the login details change only on a login; a logout is left to the
                        // offline checks below.
                        ts_Old.LastReceiveTorsaLin = syncpoint;
                        //更新登录信息。
                        if ((onOffLineEnum == TerminalStatusEnum.OnLineAndLogined))
                        {
                            ts_Old.CurrentLoginedTorsaLin = syncpoint;
                            ts_Old.LastReceiveTime = onoffLine.DataTime;
                            ts_Old.LoginTime = DateTime.Now;
                            ts_Old.Status = onOffLineEnum;
                        }
                    }
                    else
                    {//这次才登录。
                        if (!TerminalCollections.ContainsKey(code))
                        {
                            // A terminal first seen in a logout is stored as offline with no
                            // current sync point, though LoginTime still gets the current time.
                            ts_Old = new TerminalStatus()
                            {
                                LastReceiveTorsaLin = syncpoint,
                                CurrentLoginedTorsaLin = onOffLineEnum == TerminalStatusEnum.OffLine ? null : syncpoint,
                                LastReceiveTime = onoffLine.DataTime,
                                LoginTime = DateTime.Now,
                                Status = onOffLineEnum,
                                TerminalCode = code
                            };

                            TerminalCollections.TryAdd(code, ts_Old);
                        }
                    }
                    //检查终端所登录的暥与记录的是否相同。
                    if (onOffLineEnum == TerminalStatusEnum.OffLine)
                    {
                        // With TerminalOffLineSecond = 7, a logout from the sync point the
                        // terminal is logged into, or when none is recorded, marks it offline at
                        // once; a logout from a different sync point does so only if the login is
                        // more than 14 seconds old, otherwise the current login stays.
                        if (ts_Old == null) continue;
                        //2013-4-10:看看是不是我10自已的本地链路
                        if (ts_Old.CurrentLoginedTorsaLin == null || ts_Old.CurrentLoginedTorsaLin.TagName == syncpoint.TagName)
                        {
                            ts_Old.Status = onOffLineEnum;//离线
                            ts_Old.CurrentLoginedTorsaLin = null;
                        }
                        if (ts_Old.CurrentLoginedTorsaLin != null && syncpoint.TagName != ts_Old.CurrentLoginedTorsaLin.TagName)
                        {//旧点登录二次下线（从11器转发的），登录时间超出两倍离线判定时间则下线
                            // Both sides are local clock times, because LoginTime is set with
                            // DateTime.Now when a login is handled.
                            if (ts_Old.LoginTime.AddSeconds(TerminalOffLineSecond * 2) < DateTime.Now)//如果合乎线下的条件
                            {
                                ts_Old.Status = TerminalStatusEnum.OffLine;
                                ts_Old.CurrentLoginedTorsaLin = null;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A configured Activity of 0 falls back to 7 seconds; this initializer runs when the
        /// singleton is built.
        /// </summary>
        private int terminalOffLineSecond = CoreConfig.Create().OptionConfig.Activity == 0 ? 7 : CoreConfig.Create().OptionConfig.Activity;
        /// <summary>
        /// 集合.
        /// </summary>
        private ConcurrentDictionary<Int64, TerminalStatus> terminalCollections = new ConcurrentDictionary<long, TerminalStatus>(2, 5000);
        /// <summary>
        /// 类唯一实例。
        /// </summary>
        private static readonly TerminalManager instance = new TerminalManager();
    }
}
