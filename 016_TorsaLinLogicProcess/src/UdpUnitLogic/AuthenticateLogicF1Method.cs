/*
 * Handles a terminal login request. When the terminal is not online yet, the code looks up its
 * registration in BaseTerminalCache, refuses it if it is unregistered or unbound, and loads the
 * MD5 code and variable count of its DBC record from the database. It then builds a new
 * TerminalEntity, pushes a Status 1 login record to LoginExecuteBuffer and registers the terminal
 * with OnlineTerminalManager. Last, it queues an acknowledgement and an AFN 0x05 time frame
 * through TerminalSendBuffer. When the terminal is already online, the code refreshes its socket,
 * endpoint, activity time and DBC data, and queues only the acknowledgement.
 */
using System;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Pool;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.DataAccess;
using TorsaLin.Entities.DataEntities;
using torsaLin.Logs;
using TorsaLin.DataProvider.Cache;
using TorsaLin.DataProvider;
using TorsaLin.DataProvider.Buffer;
using TorsaLin.SyncStatus;
using TorsaLin.Core;
using TorsaLin.Core.TerminalSend;

namespace TorsaLin.Logic.Process.UdpUnitLogic
{
    /// <summary>
    /// 复位终端登录请求
    /// </summary>
    public class AuthenticateLogicF1Method : IUdpUnitLogic
    {


        private byte _afn = 0x02;
        public byte AFN { get { return _afn; } set { _afn = value; } }

        /// <summary>
        /// Process uses FN as the key into the incoming UnitsDictionary, so a frame without unit
        /// 0x0001 is not handled here.
        /// </summary>
        private UInt16 _fn = 0x0001;
        public UInt16 FN { get { return _fn; } set { _fn = value; } }

        public int Ver { get { return 0x00; } }

        private static string summary = string.Empty;
        public string Summary { get { return summary; } }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="terminal"></param>
        /// <param name="sourceEntity"></param>
        /// <returns></returns>
        public bool Process(BaseUdpProtocolEntity entity, TerminalEntity terminal, WaitUdpProcessEntity sourceEntity)
        {
            IUnitEntity unitEntity;
            // TryGetValue leaves unitEntity null when the key is absent, and the null check below
            // then rejects the frame.
            entity.UnitsDictionary.TryGetValue(this.FN, out unitEntity);
            if (unitEntity == null)
                return false;
            // The cast throws InvalidCastException if the unit stored under this FN is not a
            // BaseFNEntity.
            BaseFNEntity uintEntity = (BaseFNEntity)unitEntity;
            // Both values keep these defaults when no DBC record exists or the lookup fails, and a
            // new terminal is still created with null and 0.
            string currentDBCMd5 = null;//终端配置MD5加密串
            int dbcVariableInitDBTotalCount = 0;//变量表总量
            // A null terminal means the code is not in the online set, so the full login path
            // runs: registration, binding, login record, online registration, then the outgoing
            // frames.
            if (terminal == null)
            {
                TerminalBaseConfigEntity tbce = BaseTerminalCache.Create().Query(entity.TerminalCode);
                if (tbce != null)
                {
                    // Database errors are logged and swallowed, so a failed DBC lookup never
                    // blocks login by itself.
                    try
                    {
                        IOperate op = DbProvider.Create();
                        DbcTerminalUseredRecordEntity dtur = new DbcTerminalUseredRecordEntity()
                        {
                            TerminalCode = tbce.TerminalCode
                        };
                        var utb = op.Query(dtur);

                        if (utb.Count > 0)
                        {
                            // Only the first matching usage record is used when the query returns
                            // several.
                            DbcTerminalUseredRecordEntity details = utb[0] as DbcTerminalUseredRecordEntity;
                            currentDBCMd5 = details.Md5Code;
                            var tut = DbProvider.Create().Query(new DBCVariableEntity { DbcId = details.DBCID });
                            // The number of variable rows for the record's DBCID becomes
                            // DBCVariableInitDBTotalCount; for example, 12 rows give 12.
                            dbcVariableInitDBTotalCount = tut.Count;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogProvider.Create().Write(EventType.Error, "终端登录DBC相关数据获取出错:'" + ex);
                    }
                    tbce.IsBinding = tbce.IsBinding ? tbce.IsBinding : false;
                }
                // An unregistered terminal is refused before any login record or online entry is
                // created.
                if (tbce == null)
                {
                    LogProvider.Create().Write(EventType.Error, "终端:'" + entity.TerminalCode + "'未登记，禁止登录.");
                    return false;
                }
                if (!tbce.IsBinding)
                {
                    LogProvider.Create().Write(EventType.Error, "终端:'" + entity.TerminalCode + "'未绑定，禁止登录.");
                    return false;
                }

                // LoginGUID and SEQ are not set here, so the values read from this object below
                // come from TerminalEntity itself.
                terminal = new TerminalEntity
                {
                    TerminalCode = entity.TerminalCode,
                    LoginTimer = DateTime.Now,
                    LastReciveOrSendTime = DateTime.Now,
                    CurrentSocket = sourceEntity.Handler,
                    RemoteIpEP = sourceEntity.Point,
                    CurrentDBCMD5Context = currentDBCMd5,
                    DBCVariableInitDBTotalCount = dbcVariableInitDBTotalCount
                };
                // The Status 1 record is written before the online registration. If that
                // registration fails, a Status 0 record with the same GUID is pushed to reverse
                // it.
                var loginStatusEntity = new TerminalLoginStatusEntity
                {
                    TerminalCode = entity.TerminalCode,
                    Status = 1,
                    GUID = terminal.LoginGUID,
                };

                // If the buffer refuses the record, login stops and the terminal is never added to
                // the online manager.
                if (LoginExecuteBuffer.Create().Push(loginStatusEntity as BaseDataEntity))
                {
                    // The log message treats a false result as the server's limit on logged-in
                    // terminals being reached.
                    if (!OnlineTerminalManager.Instance.Push(terminal))
                    {
                        LogProvider.Create().Write(EventType.Error, "超过服务器允许登录最大终端数,终端：'" + entity.TerminalCode + "'  请求登录失败。");
                        var ls = new TerminalLoginStatusEntity
                        {
                            TerminalCode = entity.TerminalCode,
                            Status = 0,
                            GUID = terminal.LoginGUID,
                        };
                        LoginExecuteBuffer.Create().Push(ls as BaseDataEntity);
                        return false;
                    }
                    else
                        LogProvider.Create().Write(EventType.Info, "终端:'" + tbce.TerminalCode + "' 登录成功，登录码：" + terminal.LoginGUID);
                }
                else
                {
                    LogProvider.Create().Write(EventType.Error, "更新登录状态失败，请重新登录.");
                    return false;
                }

                // The acknowledgement echoes the request Seq and uses AFN 0x00 with FN 1, the same
                // pair that TerminalResonedLogicF1Method handles for replies from the terminal.
                BaseUdpProtocolEntity pu = new BaseUdpProtocolEntity
                {
                    TerminalCode = entity.TerminalCode,
                    Answer = true,
                    Seq = entity.Seq,
                    Afn = 0x00
                };
                pu.Units.Add(new BaseFNEntity { AFN = pu.Afn, FN = 0x0001 });
                // The tag text for a request with Afn 0x02 and Seq 5 is "Sanf:2,Sseq5".
                TerminalSendBuffer.Instance.Push(pu, terminal, sourceEntity.Point, string.Format("Sanf:{0},Sseq{1}", entity.Afn.ToString("X"), entity.Seq));

                // This frame is numbered with the terminal's own SEQ, not the request Seq, because
                // it is not a reply.
                BaseUdpProtocolEntity bu = new BaseUdpProtocolEntity
                {
                    Afn = 0x05,
                    TerminalCode = entity.TerminalCode,
                    Seq = terminal.SEQ
                };
                // It carries the server's current local time in a ControlEntityF8 unit.
                ControlEntityF8 ce = new ControlEntityF8 { AFN = bu.Afn, CurrentTime = DateTime.Now };
                bu.Units.Add(ce);
                TerminalSendBuffer.Instance.Push(bu, terminal, sourceEntity.Point, null);
                // The terminal is updated in the online manager again after both frames are
                // queued.
                OnlineTerminalManager.Instance.Update(terminal);
            }
            else//更新登录状态
            {
                // On a repeat login, the transport fields are overwritten so that later sends go
                // to the new socket and endpoint.
                terminal.LastReciveOrSendTime = DateTime.Now;
                terminal.CurrentSocket = sourceEntity.Handler;
                terminal.RemoteIpEP = sourceEntity.Point;
                // Unlike a first login, the DBC fields are only overwritten when a record is
                // found, so the previous values stay if no record exists or the query fails.
                try
                {
                    IOperate op = DbProvider.Create();
                    DbcTerminalUseredRecordEntity dtur = new DbcTerminalUseredRecordEntity()
                    {
                        TerminalCode = terminal.TerminalCode
                    };
                    var utb = op.Query(dtur);

                    if (utb.Count > 0)
                    {
                        DbcTerminalUseredRecordEntity details = utb[0] as DbcTerminalUseredRecordEntity;
                        currentDBCMd5 = details.Md5Code;
                        terminal.CurrentDBCMD5Context = currentDBCMd5;
                        var tut = DbProvider.Create().Query(new DBCVariableEntity { DbcId = details.DBCID });
                        dbcVariableInitDBTotalCount = tut.Count;
                        terminal.DBCVariableInitDBTotalCount = dbcVariableInitDBTotalCount;
                    }
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Error, "终端登录DBC相关数据获取出错:'" + ex);
                }
                OnlineTerminalManager.Instance.Update(terminal);
                BaseUdpProtocolEntity pu = new BaseUdpProtocolEntity
                {
                    TerminalCode = entity.TerminalCode,
                    Answer = true,
                    Seq = entity.Seq,
                    Afn = 0x00
                };

                pu.Units.Add(new BaseFNEntity { AFN = pu.Afn, FN = 0x0001 });
                TerminalSendBuffer.Instance.Push(pu, terminal, sourceEntity.Point, string.Format("Sanf:{0},Sseq{1}", entity.Afn.ToString("X"), entity.Seq));
                LogProvider.Create().Write(EventType.Info, "终端:'" + entity.TerminalCode + "' 更新登录成功，登录码：" + terminal.LoginGUID);
            }
            // Both the first-login path and the refresh path return true once their frames are
            // queued.
            return true;
        }

    }
}
