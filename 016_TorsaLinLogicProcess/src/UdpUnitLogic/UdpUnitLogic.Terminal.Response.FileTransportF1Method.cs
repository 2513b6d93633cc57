/*
 * Drives block-by-block file transfer from the terminal's acknowledgements. The pending command is
 * taken from the source context. On an acknowledgement, the block counter in the stored command's
 * unit is advanced and its Seq refreshed. An image transfer (Flag 1) is finished once the counter
 * passes the total. A DBC/ZIP transfer (Flag 2) needs one block more and then queues and registers
 * an AFN 0x04 setting packet. Without an acknowledgement, the pending command and all upgrade
 * state on the terminal are cleared.
 */
#region 以下内容为程序自动创建
using System;
using System.Linq;

using TorsaLin.Core;
using TorsaLin.Core.TerminalSend;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities;

namespace TorsaLin.Logic.Process.UdpUnitLogic
{
    /// <summary>
    /// UDP单元逻辑接口扩展类, 主要应用于文件传送应答
    /// 
    /// URL:/ TorsaLin.Logic.Process / FileTransportLogicF1Method
    /// </summary>
    public class FileTransportLogicF1Method : IUdpUnitLogic
    {
        #region 属性集
        /// <summary>
        /// UDP协议功能码
        /// </summary>
        public byte AFN { get { return this._afn; } set { this._afn = value; } }

        /// <summary>
        /// UDP协议应用功能码
        /// </summary>
        public ushort FN { get { return this._fn; } set { this._fn = value; } }

        private byte _afn = 0x0F;
        private ushort _fn = 0x0001;

        /// <summary>
        /// 动态调用更新版本
        /// </summary>
        public int Ver { get { return 0; } }

        /// <summary>
        /// This is the only handler here with a non-empty Summary.
        /// </summary>
        private static string summary = "文件传送";

        /// <summary>
        /// 命令的简单描述信息
        /// </summary>
        public string Summary { get { return summary; } }
        #endregion

        #region 虚方法

        /// <summary>
        /// UDP协议接收处理方法
        /// 文件传送返回，进行相应的操作。
        /// 文件传送完成或终端无应答时，更新终端的升级状态。
        /// </summary>
        /// <param name="entity">UDP协议接口</param>
        /// <param name="terminal">终端信息</param>
        /// <param name="sourceEntity">原始协议</param>
        /// <returns>处理结果</returns>
        public bool Process(BaseUdpProtocolEntity entity, TerminalEntity terminal, WaitUdpProcessEntity sourceEntity)
        {
            BaseUdpProtocolEntity tempProtocolEntity;
            IUnitEntity tempUnitEntity;
            FileTransportEntityF1 subUnit;
            CommandEntity sourceCommand;

            // An empty context means no pending transfer command, so the reply is accepted without
            // any change.
            if (sourceEntity.ContextDictionary.Count == 0)
                return true;

            // Only the first value in the context is used; if it is not a CommandEntity, the
            // method returns false.
            object obj = sourceEntity.ContextDictionary.Values.FirstOrDefault();
            CommandEntity f15 = obj as CommandEntity;
            if (f15 == null)
                return false;

            // The array has one element, so the loop body runs exactly once, for f15.
            foreach (CommandEntity command in new CommandEntity[] { f15 })
            {
                sourceCommand = command;

                // A unit under key 1 in the reply is taken as the acknowledgement; without it, the
                // else branch resets the upgrade state.
                if (entity.UnitsDictionary.ContainsKey(1))
                {
                    #region 提取处理单元 -------------------------------------
                    // The unit is read from the stored command's own protocol entity, not from the
                    // reply. The increment and the new Seq therefore change the pending command in
                    // place.
                    tempProtocolEntity = sourceCommand.ProtocolEntity;
                    tempProtocolEntity.UnitsDictionary.TryGetValue(this.FN, out tempUnitEntity);

                    if (tempUnitEntity == null)
                    {
                        // If the stored command has no unit under this FN, the method returns
                        // false and nothing is removed or reset.
                        return false;
                    }

                    subUnit = (FileTransportEntityF1)tempUnitEntity;
                    subUnit.FileCurrentBlock++;
                    // fileCurrentBlock is a copy of the counter and is not read afterwards.
                    int fileCurrentBlock = subUnit.FileCurrentBlock;
                    tempProtocolEntity.Seq = terminal.SEQ;
                    #endregion

                    // Flag 1 is an image transfer and Flag 2 a DBC or ZIP file; any other flag
                    // advances the counter but never finishes.
                    switch (subUnit.Flag)
                    {
                        case 0x01:
                            #region 传输文件为Image.P7时分支逻辑--------
                            // With FileTotalBlock 10, the acknowledgement that raises the counter
                            // to 11 finishes the transfer.
                            if (subUnit.FileCurrentBlock > subUnit.FileTotalBlock)
                            {
                                // The cast to Byte keeps only the low byte of the command's SEQ.
                                TerminalCmmmandManager.Instance.RemoveCommandBySEQ(entity.TerminalCode, (Byte)sourceCommand.SEQ);

                                // Version and the upgrade flags are cleared only while auto mode
                                // is on; otherwise the pending command is removed and the
                                // terminal's flags are left as they are.
                                if (terminal.IsAuto)           //如果终端进入自动升级状态下，则终端文件传送完成后还是设置成 非自动升级分支 
                                {
                                    terminal.Version = string.Empty;//在升级成功后，清理掉版本信息，使版本变为最新的版本状态。
                                    terminal.IsAuto = false;       //终端升级成功清理终端非自动升级状态
                                    terminal.IsUpgradeImageActive = false;//终端程序更新完成
                                }
                            }
                            #endregion
                            break;
                        case 0x02:
                            #region 传输文件为DBC和ZIP是分支逻辑--------
                            // This branch needs one extra acknowledgement: with FileTotalBlock 10,
                            // it finishes when the counter reaches 12, not 11.
                            if (subUnit.FileCurrentBlock > subUnit.FileTotalBlock + 1)
                            {
                                TerminalCmmmandManager.Instance.RemoveCommandBySEQ(entity.TerminalCode, (Byte)sourceCommand.SEQ);
                                terminal.IsAuto = false;
                                terminal.IsUpgradeDBCActive = false;//终端配置文件完成
                                terminal.DefaultDBCFileName = string.Empty;//在升级成功后，清理掉配置文件命名信息，使配置文件为最新状态。

                                //文件传送成功后，提醒终端重新建立连接，使终端将DBC文件应用到系统。
                                BaseUdpProtocolEntity ent = new BaseUdpProtocolEntity()
                                {
                                    TerminalCode = entity.TerminalCode,
                                    Afn = 0x04,
                                    Seq = terminal.SEQ
                                };
                                // Uses AFN 4 / FN 0x0010 with the transferred file's name, the
                                // pair handled by ParameterSettingLogicF5Method.
                                ent.Units.Add(new ParameterEntityF5() { AFN = ent.Afn, FN = 0x0010, DBCFileName = subUnit.FileName });

                                // The command is registered under its Seq before it is pushed, so
                                // the setting reply can remove it with RemoveCommandBySEQ.
                                TerminalCmmmandManager.Instance.AddCommand(terminal.TerminalCode, new CommandEntity()
                                {
                                    LastSendTime = DateTime.Now,
                                    SEQ = ent.Seq,
                                    ProtocolEntity = ent
                                });

                                // Sent through the send buffer to the endpoint the acknowledgement
                                // came from.
                                TerminalSendBuffer.Instance.Push(ent, terminal, sourceEntity.Point);
                            }
                            #endregion
                            break;
                    }
                }
                else//如果升级文件传送过程中控制器没有应答，则清理掉升级信息
                {
                    // Without an acknowledgement, both image and DBC upgrades are reset and the
                    // version is cleared, whatever Flag the transfer had.
                    TerminalCmmmandManager.Instance.RemoveCommandBySEQ(entity.TerminalCode, (Byte)sourceCommand.SEQ);
                    terminal.IsAuto = false;
                    terminal.IsUpgradeDBCActive = false;//终端配置文件完成
                    terminal.DefaultDBCFileName = string.Empty;
                    terminal.IsUpgradeImageActive = false;//终端程序更新完成
                    terminal.Version = string.Empty;
                }
            }
            return true;
        }
        #endregion
    }

}
#endregion
