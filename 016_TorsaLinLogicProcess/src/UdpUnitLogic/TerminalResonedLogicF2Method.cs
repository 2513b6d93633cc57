/*
 * Handles the terminal's AFN 0x00 FN 2 unit. After checking for it, the code passes the frame to a
 * TerminalResonedLogicF1Method's ResponseLogic with isSuccess set to false, so the client that
 * issued the matching command receives a failure result.
 */
using System;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Pool;
using TorsaLin.Entities.UnitEntities;

namespace TorsaLin.Logic.Process.UdpUnitLogic
{
    /// <summary>
    /// 复位终端响应
    /// </summary>
    public class TerminalResonedLogicF2Method : IUdpUnitLogic
    {

        private byte _afn = 0x00;
        public byte AFN { get { return _afn; } set { _afn = value; } }

        private UInt16 _fn = 0x0002;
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
            entity.UnitsDictionary.TryGetValue(this.FN, out unitEntity);
            if (unitEntity == null)
                return false;
            // The cast throws if the unit is not a BaseFNEntity.
            BaseFNEntity uintEntity = (BaseFNEntity)unitEntity;
            // The false value becomes IsSuccess or IsSuccress 0 in every response ResponseLogic
            // builds, including the file transfer and control responses. On the automatic file
            // path, it also stops the transfer from moving to the next block.
            return method.ResponseLogic(entity, terminal, sourceEntity,false);
        }

        /// <summary>
        /// This handler keeps its own instance, so automatic transfers continued from here use a
        /// separate file transport handler.
        /// </summary>
        public TerminalResonedLogicF1Method method = new TerminalResonedLogicF1Method();
    }
}
