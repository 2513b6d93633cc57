/*
 * The other half of SyncDataInteractiveSupervise: an API command from a sync point for one
 * terminal. A terminal that is not online gets TerminalNotOnLine back to the point; otherwise a
 * parameter query goes through Process, anything else through ProcessCommon.
 */
using System;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities.Protocol;
using torsaLin.Logs;

namespace TorsaLin.Core.SyncInteractive
{
    public partial class SyncDataInteractiveSupervise
    {
        /// <summary>
        /// 终端交互指令(API --> 终端)
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="syncPoint"></param>
        protected void TerminalInteractive(BaseTcpProtocolEntity protocol, SyncPoint syncPoint)
        {
            var interactive = protocol as ITerminalInteractive;
            if (interactive == null)
            {
                LogProvider.Create().Write(EventType.Warning, string.Format(
                    "消息ID:{0},不是终端交互指令,来源:{1},处理放弃", protocol.MSGSEQ, syncPoint.TagName));
                return;
            }

            var terminal = OnlineTerminalManager.Instance.Find(interactive.TerminalCode);
            if (terminal == null)
            {
                this.Send(new TerminalNotOnLine
                {
                    SendTime = DateTime.Now,
                    SEQ = protocol.SEQ,
                    UserFlag = protocol.UserFlag,
                    TerminalCode = interactive.TerminalCode,
                    SrcMSGSEQ = protocol.MSGSEQ
                }, syncPoint);
                return;
            }

            if (protocol.MSGSEQ == 0x0701) //参数查询(参数设置由它派生,走通用命令)
            {
                Process((TerminalParameterQuery)protocol, terminal, syncPoint);
            }
            else
            {
                ProcessCommon(protocol, terminal, syncPoint);
            }
        }
    }
}
