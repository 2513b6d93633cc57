/*
 * Pages through an SD card listing carried in FN 896 parameter-query replies while the terminal is
 * in auto mode. Each reply reports the highest entry index it covered. While that index is below
 * the overall maximum, a query for the range starting one past it is queued. Once the maximum is
 * reached, the pending command matching the reply's sequence number is removed. Outside auto mode
 * the reply is accepted with no follow-up.
 */
using TorsaLin.Core;
using TorsaLin.Core.TerminalSend;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.UdpUnitLogic
{
    public class ParamemterQueryLogicF32Method : IUdpUnitLogic
    {
        /// <summary>
        /// 功能码。
        /// </summary>
        private byte _afn = 0x0A;

        /// <summary>
        /// 数据单元标识码。
        /// </summary>
        private ushort _fn = 896;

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
            IUnitEntity ue;

            entity.UnitsDictionary.TryGetValue(this.FN, out ue);

            // A missing FN 896 unit is the only case that returns false. The TryGetValue result is
            // ignored.
            if (ue == null)
            {
                return false;
            }

            ParameterEntityF32 parameter = (ParameterEntityF32)ue;
            if (terminal.IsAuto)
            {
                // For example, a current max of 49 with an overall max of 120 gives 50 <= 120, so
                // the next query starts at 50. A current max of 120 gives 121 > 120, which ends
                // the paging.
                if (parameter.SdCardExplorerCurrnetMaxCount + 1 <= parameter.SdCardExplorerMaxCount)
                {
                    // The new frame takes the terminal's SEQ rather than the reply's Seq, and
                    // keeps the reply's terminal code.
                    BaseUdpProtocolEntity newProtocol = new BaseUdpProtocolEntity()
                    {
                        Seq = terminal.SEQ,
                        Afn = this.AFN,
                        TerminalCode = entity.TerminalCode
                    };

                    ParameterEntityF32 p32 = new ParameterEntityF32()
                    {
                        AFN = this.AFN,
                        FN = this.FN,
                        SdCardExplorerCurrentMinCount = (ushort) (parameter.SdCardExplorerCurrnetMaxCount + 1),
                        SdCardExplorerMaxCount = parameter.SdCardExplorerMaxCount
                    };
                    newProtocol.Units.Add(p32);

                    // The overall maximum is copied unchanged, so every follow-up targets the same
                    // end of the listing.
                    TerminalSendBuffer.Instance.Push(newProtocol, terminal, sourceEntity.Point, null);
                }
                else
                {
                    // This uses the received reply's terminal code and Seq, so it targets the
                    // command that this reply answered.
                    TerminalCmmmandManager.Instance.RemoveCommandBySEQ(entity.TerminalCode, entity.Seq);
                }
            }

            return true;
        }
    }
}
