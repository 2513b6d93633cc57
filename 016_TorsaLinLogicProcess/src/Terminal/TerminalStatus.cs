/*
 * Handles incoming UDP frames with AFN 0x0d. Frames that are not a BaseUdpProtocolEntity, or whose
 * terminal is not in OnlineTerminalManager, are dropped before any state changes. Otherwise the
 * terminal's activity time and last sequence are updated, and for non-auto terminals data unit
 * 0x0001 goes to a plugin unit handler. The pending command with the frame's sequence is then
 * removed and passed, with the frame and terminal, to SyncDataInteractiveSupervise.
 * PluginRefrectionManager must be assigned before a non-auto frame carrying unit 0x0001 arrives,
 * since the handler lookup calls into it.
 */
using System;
using System.Collections.Generic;
using TorsaLin.Core;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Protocol;
using torsaLin.Logs;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Core.SyncInteractive;
namespace TorsaLin.Logic.Process.Terminal
{
    /// <summary>
    /// 终端状态处理逻辑
    /// </summary>
    public class TerminalStatus : IUdpLogic
    {
        private static string summary = "终端状态处理逻辑";
        /// <summary>
        /// 支持的AFN
        /// </summary>
        public byte Afn
        {
            get { return 0x0d; }
        }

        /// <summary>
        /// 功能描述
        /// </summary>
        public string Summary
        {
            get { return summary; }
        }

        /// <summary>
        /// Entry point for one queued UDP frame, matched to this handler by Afn 0x0d.
        /// </summary>
        public void BeginWork(Utilities.Pool.WaitUdpProcessEntity sourceEntity)
        {
            BaseUdpProtocolEntity queryStatusResult = sourceEntity.ProtocolEntity as BaseUdpProtocolEntity;
            if (queryStatusResult == null) return;
            var terminalEntity = OnlineTerminalManager.Instance.Find(queryStatusResult.TerminalCode);
            //如果终端为空,则认为该在线终端信息没有同步该终端
            if (terminalEntity == null) return;
            // Timestamp and sequence are recorded before any command matching, so they are updated
            // even if no command is found or unit processing fails.
            terminalEntity.LastReciveOrSendTime = DateTime.Now;
            terminalEntity.LastReciveSEQ = queryStatusResult.Seq;
            List<CommandEntity> entitys = null;
            if (TerminalCmmmandManager.Instance.TryGetCommands(queryStatusResult.TerminalCode, out entitys))
            {
                // Keeps only the commands whose SEQ equals the reply's Seq. For example, with
                // pending SEQs 3, 5 and 5 and an incoming Seq of 5, two entries remain.
                entitys = entitys.FindAll((entity) => entity.SEQ == queryStatusResult.Seq);
            }
            else//如果为空集合,那么应该是查询到了终端启动状态,并且向终端回应了确认。
            {
                entitys = new List<CommandEntity>();
            }
            // The filtered command list is read only in this auto-terminal branch. Remote
            // terminals are handled solely through the unit handler below.
            if (terminalEntity.IsAuto)//自动化终端
            {
                foreach (var entity in entitys)
                {
                    if (entity.ClientSEQ != 0 && (entity.ClientSessionID != null || entity.ClientSessionID != string.Empty))
                    {
                    }
                }
            }
            else//如果获取的是远程终端状态。
            {
                // Only data unit 0x0001 is dispatched. Other units in the frame are ignored by
                // this handler.
                if (queryStatusResult.UnitsDictionary.ContainsKey(0x0001))
                {
                    // The handler is resolved by the pair (AFN 0x0d, unit 0x0001) from the
                    // injected plugin manager.
                    IUdpUnitLogic logicUnit = PluginRefrectionManager.GetLogicUnitMethod(Afn, 0x0001);
                    if (logicUnit != null)
                    {
                        logicUnit.Process(queryStatusResult, terminalEntity, sourceEntity);
                    }
                    else
                    {
                        // A missing handler is only logged, and the command removal and sync below
                        // still run.
                        LogProvider.Create().Write(EventType.Error, string.Format("TerminalStatus Logic没有找到对应的 数据单元处理逻辑,请确认是否添加 AFN:{0},FN:{1}", Afn, 0x0001));
                    }
                }
            }
            var udpEntity = sourceEntity.ProtocolEntity;
            // Removal runs for both auto and remote terminals, keyed on terminal code plus Seq, so
            // a repeated reply finds nothing the second time.
            var findValue = TerminalCmmmandManager.Instance.RemoveCommandBySEQ(udpEntity.TerminalCode, udpEntity.Seq);
            // The removed command, which may be absent, is handed on so the requesting side can be
            // answered.
            SyncDataInteractiveSupervise.Instance.SyncDataInteractive(udpEntity, terminalEntity, findValue);
        }
        #region
        public int Ver
        {
            get { return 0; }
        }
        /// <summary>
        /// 当前对象中的解析方法缓存对象
        /// </summary>
        private IBaseUdpProtocolEntityMethod protocolEntityMethod;
        /// <summary>
        /// 当前对象中的解析方法缓存对象
        /// </summary>
        public IBaseUdpProtocolEntityMethod ProtocolEntityMethod
        {
            get
            {
                return protocolEntityMethod;
            }
            set
            {
                protocolEntityMethod = value;
            }
        }
        /// <summary>
        /// 插件反射管理缓存对象
        /// </summary>
        private IPluginRefrectionManager pluginRefrectionManager;
        /// <summary>
        /// 插件反射对象缓存对象
        /// </summary>
        public IPluginRefrectionManager PluginRefrectionManager
        {
            get
            {
                return pluginRefrectionManager;
            }
            set
            {
                pluginRefrectionManager = value;
            }
        }

        #endregion
    }
}
