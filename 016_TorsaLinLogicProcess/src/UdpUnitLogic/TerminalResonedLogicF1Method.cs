/*
 * Handles the terminal's general acknowledgement unit and passes the result back to the client
 * that issued the original command. Process checks for the unit and calls ResponseLogic.
 * ResponseLogic takes the first context value as a CommandEntity and requires the reply Seq to
 * equal the command's SEQ. It then uses the client request's MSGSEQ either to build a response
 * itself or to hand the work to FileTransLogic or ControlLogic. Each response is pushed to
 * SyncDataInteractiveSendBuffer at the command's SyncPoint. TerminalResonedLogicF2Method calls
 * ResponseLogic with isSuccess set to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Pool;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Core.TerminalSend;
using TorsaLin.Core.SyncInteractive;
using TorsaLin.API.Protocols;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Core;
using TorsaLin.API.Protocols.Entitys.FileTransfer;
using TorsaLin.API.Protocols.Entitys.Controls;
using TorsaLin.Entities.DataEntities;
using TorsaLin.DataProvider;

namespace TorsaLin.Logic.Process.UdpUnitLogic
{
    /// <summary>
    /// 终端应答处理
    /// </summary>
    public class TerminalResonedLogicF1Method : IUdpUnitLogic
    {

        private byte _afn = 0x00;
        public byte AFN { get { return _afn; } set { _afn = value; } }

        private UInt16 _fn = 0x0001;
        public UInt16 FN { get { return _fn; } set { _fn = value; } }

        public int Ver { get { return 0x00; } }

        private static string summary = string.Empty;
        public string Summary { get { return summary; } }

        /// <summary>
        /// Each handler instance owns its own file transport handler, which is used only when
        /// FileTransLogic continues an automatic transfer.
        /// </summary>
        protected FileTransportLogicF1Method fileMethod = new FileTransportLogicF1Method();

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
            // A frame without unit 0x0001 returns false before any response is built.
            entity.UnitsDictionary.TryGetValue(this.FN, out unitEntity);
            if (unitEntity == null)
                return false;
            BaseFNEntity uintEntity = (BaseFNEntity)unitEntity;
            // Process always reports success to ResponseLogic through the isSuccess default of
            // true.
            return this.ResponseLogic(entity, terminal, sourceEntity);
        }

        /// <summary>
        /// 应答
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="terminal"></param>
        /// <param name="sourceEntity"></param>
        /// <returns></returns>
        public bool ResponseLogic(BaseUdpProtocolEntity entity, TerminalEntity terminal, WaitUdpProcessEntity sourceEntity, bool isSuccess = true)
        {
            // A null context skips all work and returns true, as does an empty one.
            if (sourceEntity.ContextDictionary != null)
            {
                if (sourceEntity.ContextDictionary.Count == 0)
                    return true;
                // Only the first context value is examined; any further entries are ignored.
                object commandEntity = sourceEntity.ContextDictionary.Values.FirstOrDefault();

                CommandEntity cmd = commandEntity as CommandEntity;
                // A first value that is not a CommandEntity gives false.
                if (cmd == null)
                    return false;
                if (cmd.ClientProtocolEntity != null)
                {
                    // A reply whose Seq differs from the command's SEQ is ignored but still
                    // returns true.
                    if (entity.Seq == cmd.SEQ)
                    {

                        // Only client requests that implement ITerminalInteractive get a response
                        // from this method.
                        if (cmd.ClientProtocolEntity is ITerminalInteractive)
                        {
                            BaseTcpProtocolEntity syncdata = null;
                            // For 1801, 1809 and 1797, the helper methods push their own
                            // responses, and syncdata stays null so nothing more is sent here. For
                            // 1794, 1796 and any other value, no response is sent at all.
                            switch (cmd.ClientProtocolEntity.MSGSEQ)
                            {
                                case 1795://请求终端参数设置
                                    syncdata = new TerminalParameterSettingRes
                                    {
                                        SEQ = cmd.ClientProtocolEntity.SEQ,
                                        UserFlag = cmd.ClientProtocolEntity.UserFlag,
                                        TerminalCode = cmd.TerminalCode,
                                        ReceiveTime = DateTime.Now,
                                        IsSuccess = isSuccess
                                    };
                                    break;
                                case 1801://固件升级请求                                   
                                    this.FileTransLogic(entity, terminal, sourceEntity, isSuccess, 1);//固件升级
                                    break;
                                case 1809://文件下载请求
                                    this.FileTransLogic(entity, terminal, sourceEntity, isSuccess, 2);//文件下载
                                    break;
                                case 1797://终端清除请求
                                    this.ControlLogic(entity, terminal, sourceEntity, isSuccess);
                                    break;
                                case 1793://终端参数查询
                                    syncdata = new TerminalParameterQueryRes
                                    {
                                        SEQ = cmd.ClientProtocolEntity.SEQ,
                                        UserFlag = cmd.ClientProtocolEntity.UserFlag,
                                        TerminalCode = cmd.TerminalCode,
                                        ReceiveTime = DateTime.Now,
                                        IsSuccess = isSuccess
                                    };
                                    break;
                                case 1794://网络连接测试请求
                                    break;
                                case 1796://终端数据上报参数设置
                                    break;
                            }
                            // A response is delivered only when the command's SyncPoint is a
                            // TorsaLin.SyncStatus.SyncPoint; a SyncPoint of any other type drops
                            // it.
                            if (syncdata != null)
                            {
                                if (cmd.SyncPoint != null)
                                {
                                    if (cmd.SyncPoint is TorsaLin.SyncStatus.SyncPoint)
                                    {
                                        SyncDataInteractiveSendBuffer.Instance.Push(syncdata, cmd.SyncPoint as TorsaLin.SyncStatus.SyncPoint);
                                    }
                                }
                            }
                        }


                    }
                }

            }
            // True is returned even when no response was sent.
            return true;
        }

        #region 文件下载和固件升级
        /// <summary>
        /// 文件传输逻辑
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="terminal"></param>
        /// <param name="sourceEntity"></param>
        /// <param name="isSuccess"></param>
        /// <param name="Flag">1.固件升级  2.文件下载</param>
        /// <returns></returns>
        public bool FileTransLogic(BaseUdpProtocolEntity entity, TerminalEntity terminal, WaitUdpProcessEntity sourceEntity, bool isSuccess = true, byte Flag = 2)
        {
            if (sourceEntity.ContextDictionary != null)
            {
                if (sourceEntity.ContextDictionary.Count == 0)
                    return true;
                object commandEntity = sourceEntity.ContextDictionary.Values.FirstOrDefault();
                CommandEntity cmd = commandEntity as CommandEntity;
                if (cmd == null)
                    return false;
                // For a manual transfer, the response type is chosen by the client request's
                // MSGSEQ.
                if (!terminal.IsAuto)
                {
                    BaseTcpProtocolEntity syncData = null;
                    switch (cmd.ClientProtocolEntity.MSGSEQ)
                    {
                        case 1801://固件升级
                            FileFirmwareUpgrade ffu = cmd.ClientProtocolEntity as FileFirmwareUpgrade;
                            // The block position and Flag are copied from the request so the
                            // client can tell which block was acknowledged; IsSuccress is 1 for
                            // success and 0 for failure.
                            syncData = new FileFirmwareUpgradeRes
                            {
                                FileCurrentBlock = ffu.FileCurrentBlock,
                                Flag = ffu.Flag,
                                FileTotalBlock = ffu.FileTotalBlock,
                                IsSuccress = (byte)(isSuccess ? 1 : 0),
                                TerminalCode = terminal.TerminalCode,
                                SEQ = ffu.SEQ,
                                UserFlag = ffu.UserFlag,
                                ReceiveTime = DateTime.Now
                            };

                            break;
                        case 1809://文件下载
                            FileDownload fd = cmd.ClientProtocolEntity as FileDownload;
                            syncData = new FileDownloadRes
                            {
                                FileCurrentBlock = fd.FileCurrentBlock,
                                Flag = fd.Flag,
                                FileTotalBlock = fd.FileTotalBlock,
                                IsSuccress = (byte)(isSuccess ? 1 : 0),
                                TerminalCode = terminal.TerminalCode,
                                SEQ = fd.SEQ,
                                UserFlag = fd.UserFlag,
                                ReceiveTime = DateTime.Now
                            };
                            break;
                    }
                    // Delivery follows the same SyncPoint type rule as in ResponseLogic.
                    if (syncData != null)
                    {
                        if (cmd.SyncPoint != null)
                        {
                            if (cmd.SyncPoint is TorsaLin.SyncStatus.SyncPoint)
                            {
                                SyncDataInteractiveSendBuffer.Instance.Push(syncData, cmd.SyncPoint as TorsaLin.SyncStatus.SyncPoint);
                            }
                        }
                    }
                    // The manual path always returns true, even when MSGSEQ matched no case and
                    // nothing was sent.
                    return true;
                }
                // For an automatic transfer, the next step runs only on success; a failed
                // acknowledgement takes no action.
                if (terminal.IsAuto)
                {
                    if (isSuccess)
                    {
                        fileMethod.Process(entity, terminal, sourceEntity);//处理自动升级
                    }
                    else
                    {

                    }
                }
            }
            // The automatic path and a null context both end here with false.
            return false;
        }
        #endregion


        #region 终端数据清空

        /// <summary>
        /// 终端数据清空
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="terminal"></param>
        /// <param name="sourceEntity"></param>
        /// <returns></returns>
        public bool ControlLogic(BaseUdpProtocolEntity entity, TerminalEntity terminal, WaitUdpProcessEntity sourceEntity, bool isSuccess = true)
        {
            if (sourceEntity.ContextDictionary != null)
            {
                if (sourceEntity.ContextDictionary.Count == 0)
                    return true;
                object commandEntity = sourceEntity.ContextDictionary.Values.FirstOrDefault();

                CommandEntity cmd = commandEntity as CommandEntity;
                if (cmd == null)
                    return false;
                TerminalControlRes tcp = new TerminalControlRes
                {
                    ProtocolUnitEntities = new List<ProtocolUnitEntity>() { new ControlItemRes() { IsSuccess = (byte)(isSuccess ? 1 : 0) } },
                    TerminalCode = terminal.TerminalCode,
                    SEQ = cmd.ClientProtocolEntity.SEQ,
                    UserFlag = cmd.ClientProtocolEntity.UserFlag
                };
                // When the original request carried units, the first unit's DATA_ITEM is copied so
                // the client can match the result to the item it asked to clear.
                if (cmd.ClientProtocolEntity.ProtocolUnitEntities != null && cmd.ClientProtocolEntity.ProtocolUnitEntities.Count > 0)
                {
                    tcp.ProtocolUnitEntities[0].DATA_ITEM = cmd.ClientProtocolEntity.ProtocolUnitEntities[0].DATA_ITEM;
                }
                if (tcp != null)
                {
                    if (cmd.SyncPoint != null)
                    {
                        if (cmd.SyncPoint is TorsaLin.SyncStatus.SyncPoint)
                        {
                            SyncDataInteractiveSendBuffer.Instance.Push(tcp, cmd.SyncPoint as TorsaLin.SyncStatus.SyncPoint);
                        }
                    }
                }
            }
            // True is returned whether or not the response could be delivered.
            return true;
        }
        #endregion
    }
}
