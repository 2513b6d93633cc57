/*
 * Routes messages between sync points on the API side and terminals. ProtocolProcess dispatches
 * incoming sync messages: registrations update a map from terminal code to the sync points that
 * want its data, online-status queries are answered in pages, and other messages go to
 * TerminalInteractive. Process and ProcessCommon translate an API request into a terminal UDP
 * entity, record a pending CommandEntity in TerminalCmmmandManager and queue the entity on
 * TerminalSendBuffer. Terminal replies come back through SyncDataInteractive, which translates
 * them to API messages and sends one copy to each waiting requester, or broadcasts them when no
 * command is pending. Outgoing sync messages always pass through Send into
 * SyncDataInteractiveSendBuffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorsaLin.Utilities.Protocol;
using TorsaLin.API.Protocols;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities;
using System.Diagnostics;
using TorsaLin.Protocol.Manager;
using TorsaLin.Core.TerminalSend;
using torsaLin.Logs;

namespace TorsaLin.Core.SyncInteractive
{
    /// <summary>
    /// 在InCom内部与站交互， 同步交换数据
    /// outerApi - ----> torsalin -----> terminal --> torsalin --> outerApi
    /// </summary>
    // 添加 交互性数据 应答到最外层的API 处理
    // ----> torsalin.WebApi ----> outerApi ----> torsalin ---->  torsalin.WebApi --> outerApi
    public partial class SyncDataInteractiveSupervise
    {
        /// <summary>
        /// Invoked with the registering sync point after a registration message is handled,
        /// including one with no terminal list; it is not invoked on unregistration.
        /// </summary>
        public Action<SyncPoint> OnTerminalRegistAction;//终端注册事件

        #region 实例化 属性与方法
        private static readonly SyncDataInteractiveSupervise instance = new SyncDataInteractiveSupervise();
        //单例
        protected SyncDataInteractiveSupervise()
        {
            // Plugin lookup by the key 12; when no logic is found ProtocolEntityMethod stays null.
            IUdpLogic logic = TorsaLin.Protocol.Manager.PluginRefrectionManager.Instance.GetUDPLogic(12);
            if (logic != null)
            {
                ProtocolEntityMethod = logic.ProtocolEntityMethod;
            }
        }
        public static SyncDataInteractiveSupervise Instance { get { return instance; } }
        #endregion

        IBaseUdpProtocolEntityMethod _ProtocolEntityMethod;
        protected IBaseUdpProtocolEntityMethod ProtocolEntityMethod { get { return _ProtocolEntityMethod; } set { _ProtocolEntityMethod = value; } }
        /// <summary>
        /// 进行实时数据交互的 终端清单
        /// </summary>
        Dictionary<uint, Dictionary<string, SyncPoint>> _realDataTransmissionDictionary = new Dictionary<uint, Dictionary<string, SyncPoint>>(2000);

        /// <summary>
        /// Exposes the live map of terminal code to an inner map of sync point TagName to
        /// SyncPoint; TerminalRegist changes it while holding a lock on the outer dictionary.
        /// </summary>
        public Dictionary<uint, Dictionary<string, SyncPoint>> RealDataTransmissionDictionary
        {
            get { return _realDataTransmissionDictionary; }
        }

        #region  异步数据交互处理
        /// <summary>
        /// 交互 终端 路由 修改 升级等应答
        /// </summary>
        /// <param name="apiProtocol"></param>
        public void ProtocolProcess(BaseTcpProtocolEntity protocol, SyncPoint syncPoint)
        {
            #region debug
            // 如果是note 更新 就不需要记录
            if (protocol.MSGSEQ != 0x0801)
            {
                // Messages with MSGSEQ 0x0801 are not logged; Enum.GetName returns null for values
                // outside APIProtocolType, so those log an empty name.
                torsaLin.Logs.LogProvider.Create().Write(EventType.Debug, string.Format("接收到Sync消息ID,{0},名称:{1},消息来源:{2}",
                protocol.MSGSEQ.ToString("d5"),
                Enum.GetName(typeof(APIProtocolType), protocol.MSGSEQ),
                syncPoint.TagName));
            }
            #endregion trace

            // Exceptions from any handler are logged at Debug level and swallowed, so one bad
            // message does not stop the caller.
            try
            {
                switch (protocol.MSGSEQ)
                {
                    case (int)APIProtocolType.TerminalRegisted: TerminalRegist(protocol, syncPoint); break;
                    case (int)APIProtocolType.UnRegisted: TerminalRegist(protocol, syncPoint, false); break;
                    // Online-status responses arriving from a sync point are ignored.
                    case (int)APIProtocolType.TerminalOnLineStatusRes: break;
                    case (int)APIProtocolType.TerminalOnLineStatus: TerminalOnlinesQuery(protocol, syncPoint); break;
                    default: TerminalInteractive(protocol, syncPoint); break;
                }
            }
            catch (Exception e)
            {
                torsaLin.Logs.LogProvider.Create().Write(EventType.Debug, string.Format("处理交互协议时出现问题 方法:SyncDataInteractive.ProtocolProcess.消息ID:{0},{1}",
                            protocol.MSGSEQ, e));
            }
        }

        public void Send(TorsaLin.Utilities.Protocol.BaseTcpProtocolEntity apipProtocol, SyncPoint syncPoint)
        {
            // Only enqueues; the bytes leave later on the send buffer's worker thread, and a null
            // syncPoint means broadcast.
            SyncDataInteractiveSendBuffer.Instance.Push(apipProtocol, syncPoint);
        }
        /// <summary>
        /// 终端 注册后
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="syncPoint"></param>
        /// <param name="isRegist"></param>
        protected void TerminalRegist(TorsaLin.Utilities.Protocol.BaseTcpProtocolEntity protocol, SyncPoint syncPoint, bool isRegist = true)
        {
            // Entities of any other type are ignored without raising OnTerminalRegistAction.
            var regist = protocol as TerminalRegistrationEntity;
            if (regist == null) return;
            if (regist.Terminal != null)
            {
                // The whole terminal list is applied under one lock, so readers never see a
                // half-applied registration.
                lock (_realDataTransmissionDictionary)
                {
                    foreach (var code in regist.Terminal)
                    {
                        Dictionary<string, SyncPoint> datatunnel = null;
                        _realDataTransmissionDictionary.TryGetValue(code, out datatunnel);
                        // Example: terminal 7 with no entry is skipped on unregistration and gets
                        // a new inner map holding this point on registration; with an existing
                        // entry, registration adds the point or replaces the one with the same
                        // TagName, and unregistration removes that tag, leaving the inner map even
                        // if it becomes empty.
                        if (datatunnel == null)
                        {
                            if (!isRegist)
                            {
                                continue;
                            }
                            datatunnel = new Dictionary<string, SyncPoint>(3);
                            datatunnel.Add(syncPoint.TagName, syncPoint);
                            _realDataTransmissionDictionary.Add(code, datatunnel);
                        }
                        else
                        {
                            if (isRegist)
                            {
                                if (!datatunnel.ContainsKey(syncPoint.TagName))
                                {
                                    datatunnel.Add(syncPoint.TagName, syncPoint);
                                }
                                else
                                {
                                    datatunnel[syncPoint.TagName] = syncPoint; //混层为最新的 数据交互通道
                                }
                            }
                            else
                            {
                                datatunnel.Remove(syncPoint.TagName);
                            }
                        }
                    }

                }
            }
            if (OnTerminalRegistAction != null && isRegist)
            {
                OnTerminalRegistAction(syncPoint);
            }
        }
        /// <summary>
        /// 终端 在线状态 查询
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="syncPoint"></param>
        protected void TerminalOnlinesQuery(TorsaLin.Utilities.Protocol.BaseTcpProtocolEntity protocol, SyncPoint syncPoint)
        {
            TerminalOnLineStatus apiProtocol = protocol as TerminalOnLineStatus;
            // Distinct comes first because ToDictionary throws on duplicate keys when a query
            // names the same terminal twice.
            var dicTerminalcodes = apiProtocol.TerminalCodes.Distinct().ToDictionary((p) => { return p; });
            // A terminal counts as online when its last receive or send is within three times the
            // configured Activity seconds; with Activity 60 that is 180 seconds.
            var Onlines = OnlineTerminalManager.Instance.FindAll()
                .Where(t => dicTerminalcodes.ContainsKey(t.TerminalCode) && t.LastReciveOrSendTime.AddSeconds(CoreConfig.Create().OptionConfig.Activity * 3) > DateTime.Now); //终端通信记录 在 活性时长 的3倍时间内为 在线状态

            bool isNotExist = true;
            int skip = 0;
            int take = 5000;
            // Replies are paged by 5000 codes and stop after the first page shorter than 5000:
            // 12000 online terminals give pages of 5000, 5000 and 2000, none gives one empty
            // reply, and exactly 5000 gives a full page followed by an empty one.
            while (isNotExist)
            {
                // Onlines is a deferred query, so each page runs the filter again over the current
                // online list.
                var terminalRecord = Onlines.Skip(skip * take).Take(take).ToList();
                if (terminalRecord.Count < take)
                {
                    isNotExist = false;
                }
                // Each page copies the query's SEQ and UserFlag so the requester can match every
                // page to its query.
                var onlinerep = new TerminalOnLineStatusRes()
                {
                    SendTime = DateTime.Now,
                    SEQ = protocol.SEQ,
                    UserFlag = protocol.UserFlag,
                    TerminalCodes = terminalRecord.Select((p) => { return p.TerminalCode; }).ToList()
                };
                this.Send(onlinerep, syncPoint);
                skip++;
            }
        }
        /// <summary>
        /// 处理实时数据交互数据
        /// 1. 发送到指定的 _RealDataTransmissionDictionary 数据交互 应答通道
        /// 2. 其它API 连接方式 进行API 发送处理
        /// </summary>
        /// <param name="apiProtocol"></param>
        protected virtual void Process(TorsaLin.API.Protocols.Entitys.TerminalParameterQuery apiProtocol, TerminalEntity terminalEntity, SyncPoint syncpoint)
        {
            // A failed translation returns here without sending; TranslationToTerminalProtocol has
            // already logged it.
            var protocol = TranslationToTerminalProtocol(apiProtocol);
            if (protocol == null)
            {
                return;
            }
            protocol.TerminalCode = apiProtocol.TerminalCode;
            // The terminal SEQ is taken from the terminal entity and stored in the pending command
            // together with the client's SEQ and UserFlag, so RemoveCommandBySEQ can later find
            // the command by terminal code and this SEQ.
            protocol.Seq = terminalEntity.SEQ;
            //发送指令到 方法 队列 添加指令到等待应答队列
            TerminalCmmmandManager.Instance.AddCommand(protocol.TerminalCode, new CommandEntity()
            {
                ClientSEQ = (int)apiProtocol.SEQ,
                SEQ = (int)protocol.Seq,
                ClientSessionID = apiProtocol.UserFlag,
                TerminalCode = apiProtocol.TerminalCode,
                ProtocolEntity = protocol,
                ClientProtocolEntity = apiProtocol,
                SyncPoint = syncpoint,
                LastSendTime = DateTime.Now
            });

            // When any requested unit has DATA_ITEM 1, an extra AFN 13 query with a
            // QueryStatusEntityF1 unit is sent first with the same Seq.
            if (apiProtocol.ProtocolUnitEntities.Where(p => p.DATA_ITEM == 1).Count() > 0)
            {
                var queryUpgrade = new BaseUdpProtocolEntity()
                {
                    Afn = 13,
                    TerminalCode = protocol.TerminalCode
                };
                queryUpgrade.Units.Add(new TorsaLin.Entities.UnitEntities.QueryStatusEntityF1());
                queryUpgrade.Seq = protocol.Seq;
                TerminalSendBuffer.Instance.Push(queryUpgrade, terminalEntity, terminalEntity.RemoteIpEP, null);
            }

            // A translated entity without units is not sent, but its pending command stays until
            // TerminalCmmmandManager drops it after its 8-second timeout.
            if (protocol.Units.Count > 0)
            {
                TerminalSendBuffer.Instance.Push(protocol, terminalEntity, terminalEntity.RemoteIpEP, null);
            }

        }
        /// <summary>
        /// 通用命令
        /// </summary>
        protected virtual void ProcessCommon(BaseTcpProtocolEntity apiProtocol, TerminalEntity terminalEntity, SyncPoint syncpoint)
        {
            // A missing translation is logged twice, once inside TranslationToTerminalProtocol and
            // once here with the note that the request is abandoned.
            var protocol = TranslationToTerminalProtocol(apiProtocol);
            if (protocol == null)
            {
                LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format(
               "系统没有找到对应的 torsalin.api与incom终端协议转换方法,请确认是否添加 AFN:{0},MSGSEQ:{1},处理放弃"
                , "未知", apiProtocol.MSGSEQ));
                return;
            }
            // The request must implement ITerminalInteractive; otherwise the cast gives null and
            // reading TerminalCode throws, which ProtocolProcess would catch and log.
            ITerminalInteractive terminalInteractive = apiProtocol as ITerminalInteractive;
            protocol.TerminalCode = terminalInteractive.TerminalCode;
            protocol.Seq = terminalEntity.SEQ;
            //发送指令到 方法 队列 添加指令到等待应答队列
            TerminalCmmmandManager.Instance.AddCommand(protocol.TerminalCode, new CommandEntity()
            {
                ClientSEQ = (int)apiProtocol.SEQ,
                SEQ = (int)protocol.Seq,
                ClientSessionID = apiProtocol.UserFlag,
                TerminalCode = terminalInteractive.TerminalCode,
                ProtocolEntity = protocol,
                ClientProtocolEntity = apiProtocol,
                SyncPoint = syncpoint,
                LastSendTime = DateTime.Now
            });
            // Unlike Process, the entity is queued whether or not it has units.
            TerminalSendBuffer.Instance.Push(protocol, terminalEntity, terminalEntity.RemoteIpEP, null);
        }

        /// <summary>
        /// 协议转换 API 到 终端
        /// </summary>
        /// <param name="apiProtocol"></param>
        /// <param name="originalSeq"></param>
        /// <returns></returns>
        public BaseUdpProtocolEntity TranslationToTerminalProtocol(TorsaLin.Utilities.Protocol.BaseTcpProtocolEntity protocol)
        {
            if (protocol == null)
            {
                return null;
            }
            BaseUdpProtocolEntity result = null;
            ITranslation translation = null;
            /// 使用插件管理的反射调用
            /// API 消息ID调用对应解析器
            translation = TorsaLin.Protocol.Manager.PluginRefrectionManager.Instance.GetTranslation(protocol.MSGSEQ);
            if (translation != null)
            {
                result = translation.GetTerminalEntity(protocol);
            }
            else
            {
                LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format(
                "系统没有找到对应的 torsalin.api与incom终端协议转换方法,请确认是否添加 AFN:{0},MSGSEQ:{1}"
                , "未知", protocol.MSGSEQ));
            }
            return result;
        }

        /// <summary>
        /// 协议转换 API 到 终端--转换完成
        /// </summary>
        /// <param name="apiProtocol"></param>
        /// <param name="originalSeq"></param>
        /// <returns></returns>
        public BaseTcpProtocolEntity TranslationToAPIProtocol(BaseUdpProtocolEntity protocol)
        {
            if (protocol == null)
            {
                return null;
            }
            BaseTcpProtocolEntity result = null;
            ITranslation translation = null;
            /// 使用插件管理的反射调用
            /// AFN 调用对应解析器
            translation = TorsaLin.Protocol.Manager.PluginRefrectionManager.Instance.GetTranslation(protocol.Afn);
            if (translation != null)
            {
                // No original request is passed, so the translator builds the API entity from the
                // terminal reply alone.
                result = translation.GetTorsaLinAPIEntity(protocol, null);
            }
            else
            {
                LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format(
                "系统没有找到对应的 torsalin.api与incom终端协议转换方法,请确认是否添加 AFN:{0},MSGSEQ:{1}"
                , protocol.Afn, "未知"));
            }
            return result;
        }

        /// <summary>
        /// 终端进出协议 向上解析 返回 TorsalinAPI 的协议体，发送到 torsalinAPi 工作线程
        /// </summary>
        /// <param name="apiProtocol"></param>
        public void SyncDataInteractive(BaseUdpProtocolEntity protocol, TerminalEntity terminalEntity, List<CommandEntity> cmds)
        {
            //返回的协议与指令协议是否一致作判断处理
            ITranslation translation = TorsaLin.Protocol.Manager.PluginRefrectionManager.Instance.GetTranslation(protocol.Afn);
            // With no translator for the AFN, or no parser for the resulting MSGSEQ, the reply is
            // dropped without logging.
            if (translation != null)
            {
                var apiProtocol = translation.GetTorsaLinAPIEntity(protocol, null);
                if (apiProtocol != null)
                {
                    ITcpParse parse = TorsaLin.API.Protocols.PluginModulesManager.Instance.GetTcpParse(apiProtocol.MSGSEQ);
                    if (parse != null)
                    {
                        // For each pending command the same API entity gets that request's SEQ and
                        // UserFlag and is serialized again, so two waiting requesters get two
                        // differently tagged copies; afterwards the entity carries the last
                        // command's values.
                        if (cmds != null && cmds.Count > 0)
                        {
                            foreach (var c in cmds)
                            {
                                apiProtocol.SEQ = c.ClientProtocolEntity.SEQ;
                                apiProtocol.UserFlag = c.ClientProtocolEntity.UserFlag;
                                var by = parse.Create(apiProtocol);
                                SyncPointManager.Instance.Send(c.SyncPoint as SyncPoint, by, true);
                            }

                        }
                        else
                        {
                            // A reply with no pending command is treated as unsolicited and
                            // broadcast to terminal event sync points.
                            var bt = parse.Create(apiProtocol);
                            SyncPointManager.Instance.Broadcast(bt, SyncPointType.TerminalEvent);
                        }


                    }
                }
            }

        }
        #endregion

    }
}
