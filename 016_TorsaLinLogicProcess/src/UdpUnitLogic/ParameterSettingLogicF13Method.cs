/*
 * Handles a terminal's reply to a network parameter setting command. After checking for unit
 * 0x0110, the code resets terminal.SDCarStroreageFrequency to 0 when the reply also contains unit
 * key 1. It then requires a CommandEntity stored in the source context under AFN plus "cmd".
 * Finally, it removes the pending command that matches the terminal code and the reply Seq from
 * TerminalCmmmandManager.
 */
using System;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Pool;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Core;
using System.Net.Sockets;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.SyncStatus;
using TorsaLin.Core.SyncInteractive;
using TorsaLin.DataProvider;
using TorsaLin.Entities.DataEntities;

namespace TorsaLin.Logic.Process.UdpUnitLogic
{
    /// <summary>
    /// 网络参数设置
    /// </summary>
    public class ParameterSettingLogicF13Method : IUdpUnitLogic
    {

        #region 属性
        private byte _afn = 0x04;
        public byte AFN { get { return _afn; } set { _afn = value; } }

        private UInt16 _fn = 0x0110;
        public UInt16 FN { get { return _fn; } set { _fn = value; } }

        public int Ver { get { return 0x00; } }

        private static string summary = string.Empty;
        public string Summary { get { return summary; } }

        #endregion

        #region IUdpUnitLogic 成员

        public bool Process(BaseUdpProtocolEntity entity, TerminalEntity terminal, WaitUdpProcessEntity sourceEntity)
        {
            IUnitEntity unitEntity;
            entity.UnitsDictionary.TryGetValue(this.FN, out unitEntity);
            if (unitEntity == null)
                return false;
            ParameterEntityF13 unitObject = (ParameterEntityF13)unitEntity;
            // This reset runs before the command check, so it takes effect even when the method
            // later returns false.
            if (entity.UnitsDictionary.ContainsKey(1))//清空硬盘成功
                terminal.SDCarStroreageFrequency = 0;
            object comm;
            // The key is built by joining the byte and the string, so AFN 0x04 gives "4cmd", the
            // same key ParameterSettingLogicF1Method reads.
            sourceEntity.ContextDictionary.TryGetValue(AFN + "cmd", out comm);
            CommandEntity com = comm as CommandEntity;
            if (com == null)
                return false;
            // A pending command is matched by the reply's Seq, which means the terminal must echo
            // the SEQ the command was sent with.
            TerminalCmmmandManager.Instance.RemoveCommandBySEQ(entity.TerminalCode, entity.Seq);

            return true;
        }
        #endregion

    }
}
