/*
 * Handles parameter-query reply unit FN 1 (AFN 0x0A) for a terminal that is still in auto mode.
 * The first such reply clears the auto flag. If both reported periods are short, it also queues an
 * AFN 0x04 frame that sets the upload period to 5 and the heartbeat period to 10. In every case
 * that gets past the guards, the terminal's default heartbeat and real-time values are copied from
 * the received unit. Replies that arrive after auto mode is off return true and change nothing.
 */
using TorsaLin.Core.TerminalSend;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.UdpUnitLogic
{
    public class ParamemterQueryLogicF1Method : IUdpUnitLogic
    {
        /// <summary>
        /// 功能码。
        /// </summary>
        private byte _afn = 0x0A;

        /// <summary>
        /// 数据单元标识码。
        /// </summary>
        private ushort _fn = 1;

        /// <summary>
        /// 逻辑备注信息。
        /// </summary>
        private static string summary = string.Empty;

        /// <summary>
        /// 功能码。
        /// </summary>
        public byte AFN
        {
            get
            {
                return this._afn;
            }
            set
            {
                this._afn = value;
            }
        }

        /// <summary>
        /// 数据单元标识码。
        /// </summary>
        public ushort FN
        {
            get
            {
                return this._fn;
            }
            set
            {
                this._fn = value;
            }
        }

        /// <summary>
        /// 数据单元版本。
        /// </summary>
        public int Ver
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// 逻辑备注信息。
        /// </summary>
        public string Summary
        {
            get
            {
                return summary;
            }
        }

        /// <summary>
        /// 处理数据单元对象。
        /// </summary>
        /// <param name="entity">数据协议。</param>
        /// <param name="terminal">终端对象。</param>
        public bool Process(BaseUdpProtocolEntity entity, TerminalEntity terminal, WaitUdpProcessEntity sourceEntity)
        {
            // Returning true here means a reply for a terminal no longer in auto mode counts as
            // handled, even though no unit is read.
            if (!terminal.IsAuto)
            {
                return true;
            }

            IUnitEntity ue;

            entity.UnitsDictionary.TryGetValue(this.FN, out ue);

            // A missing FN 1 unit is the only case that returns false. The TryGetValue result is
            // ignored, and this null check decides presence instead.
            if (ue == null)
            {
                return false;
            }

            // The cast throws if a different unit type is stored under FN 1.
            ParameterEntityF1 parameter = (ParameterEntityF1)ue;
            if (terminal.IsAuto)
            {
                // 读取到第一次参数后，修改数据采集间隔和数据主动上报间隔，然后主动发送一次
                terminal.IsAuto = false;

                // Both periods are scaled by 200 before the comparison. For example,
                // DataUploadPeriod 10 gives 2000 < 5000 and HeartBeatPeriod 20 gives 4000 < 10000,
                // so the change is sent. DataUploadPeriod 25 gives 5000, which goes to the else
                // branch.
                if (parameter.DataUploadPeriod*200 < 5000 && parameter.HeartBeatPeriod*200 < 10000)
                {
                    BaseUdpProtocolEntity newProtocol = new BaseUdpProtocolEntity()
                    {
                        TerminalCode = terminal.TerminalCode,
                        Afn = 0x04,
                        Seq = terminal.SEQ,
                    };

                    ParameterEntityF1 paraeter = new ParameterEntityF1()
                    {
                        DataUploadPeriod = 5,
                        HeartBeatPeriod = 10
                    };
                    newProtocol.Units.Add(paraeter);

                    // 加入发送队列
                    TerminalSendBuffer.Instance.Push(newProtocol, terminal, sourceEntity.Point, null);
                }
                else
                {
                    terminal.DefaultHeartBeat = parameter.HeartBeatPeriod;
                    terminal.DefaultRealTime = parameter.DataUploadPeriod;
                }
            }
            
            
            // These lines run after either branch, so even when the 5/10 change is queued, the
            // defaults hold the values just received rather than the ones sent.
            terminal.DefaultHeartBeat = parameter.HeartBeatPeriod;
            terminal.DefaultRealTime = parameter.DataUploadPeriod;

            return true;
        }
    }
}
