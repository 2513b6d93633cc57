/*
 * Handles a terminal logout request. For an online terminal, the code pushes a Status 0 login
 * record carrying its LoginGUID, and removes it from OnlineTerminalManager only when that push
 * succeeds. It then queues an AFN 0x00 FN 1 acknowledgement that echoes the request Seq. For a
 * terminal that is not online, nothing is recorded or sent, but true is still returned.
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
    /// 复位终端登录注销
    /// </summary>
    public class AuthenticateLogicF2Method : IUdpUnitLogic
    {


        private byte _afn = 0x02;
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
            // A frame without unit 0x0002 is rejected with false.
            entity.UnitsDictionary.TryGetValue(this.FN, out unitEntity);
            if (unitEntity == null)
                return false;
            // The cast throws if the unit is not a BaseFNEntity.
            BaseFNEntity uintEntity = (BaseFNEntity)unitEntity;

            if (terminal != null)
            {
                TerminalLoginStatusEntity loginStatusEntity = new TerminalLoginStatusEntity
                {
                    TerminalCode = entity.TerminalCode,
                    Status = 0,
                    GUID = terminal.LoginGUID,
                };
                // If the buffer refuses the record, the terminal stays in the online set, but the
                // acknowledgement below is still sent.
                if (LoginExecuteBuffer.Create().Push(loginStatusEntity as BaseDataEntity))
                    OnlineTerminalManager.Instance.Delete(entity.TerminalCode);
                BaseUdpProtocolEntity pu = new BaseUdpProtocolEntity
                {
                    TerminalCode = entity.TerminalCode,
                    Answer = true,
                    Seq = entity.Seq,
                    Afn = 0x00
                };
                pu.Units.Add(new BaseFNEntity { AFN = pu.Afn, FN = 0x0001 });
                // The acknowledgement has the same shape and tag format as the one sent on login.
                TerminalSendBuffer.Instance.Push(pu, terminal, sourceEntity.Point, string.Format("Sanf:{0},Sseq{1}", entity.Afn.ToString("X"), entity.Seq));
            }

            // The method returns true whether or not the terminal was online.
            return true;
        }

    }
}
