/*
 * Handles a parameter query reply (unit F13) while the terminal is in auto mode. It stores the
 * reported SD storage frequency on the terminal and clears auto mode. If that frequency is not
 * zero, it queues an AFN 0x04 setting packet that sets the frequency to 0 and sends it back to the
 * terminal's source endpoint. A terminal not in auto mode is acknowledged with true and left
 * unchanged.
 */
#region 以下内容为程序自动创建

using TorsaLin.Entities;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities;
using TorsaLin.Utilities.DataAccess;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Core.TerminalSend;

namespace TorsaLin.Logic.Process.UdpUnitLogic
{
    /// <summary>
    /// UDP单元逻辑接口扩展类, 主要应用于查询参数生命周期开发
    /// 
    /// URL:/ Query/F13
    /// </summary>
    public class ParamemterQueryLogicF13Method : IUdpUnitLogic
    {
        private byte _afn = 0x0A;
        private ushort _fn = 0x0110;

        private static string summary = string.Empty;

        /// <summary>
        /// UDP协议功能码
        /// </summary>
        public byte AFN { get { return this._afn; } set { this._afn = value; } }

        /// <summary>
        /// UDP协议应用功能码
        /// </summary>
        public ushort FN { get { return this._fn; } set { this._fn = value; } }

        /// <summary>
        /// 动态调用更新版本
        /// </summary>
        public int Ver { get { return 0; } }

        /// <summary>
        /// 命令的简单描述信息
        /// </summary>
        public string Summary { get { return summary; } }

        /// <summary>
        /// UDP协议接收处理方法
        ///     执行UDP协议逻辑处理
        /// </summary>
        /// <param name="entity">UDP协议接口</param>
        /// <param name="terminal">终端信息</param>
        /// <param name="sourceEntity">原始协议</param>
        /// <returns>处理结果</returns>
        public bool Process(BaseUdpProtocolEntity entity, TerminalEntity terminal, WaitUdpProcessEntity sourceEntity)
        {
            // Returns true before the unit is looked up, so for a non-auto terminal even a packet
            // with no F13 unit counts as handled.
            if (!terminal.IsAuto)
            {
                return true;
            }
            IUnitEntity tempUnitEntity;

            #region 提取处理单元 -------------------------------------
            entity.UnitsDictionary.TryGetValue(this.FN, out tempUnitEntity);
            if (tempUnitEntity == null)
            {
                return false;
            }

            // The cast throws if the unit under this FN is not a ParameterEntityF13.
            ParameterEntityF13 subUnit = (ParameterEntityF13)tempUnitEntity;
            #endregion

            #region 非自动降级分支
            // The reported frequency is stored before any reset is sent, so the terminal keeps the
            // value it reported, not the 0 sent back.
            terminal.SDCarStroreageFrequency = (int)subUnit.SdCarStroreageFrequency;
            if (terminal.IsAuto)
            {
                // Auto mode is cleared first, so later F13 replies take the early return above and
                // no second reset is queued.
                terminal.IsAuto = false;
                if (subUnit.SdCarStroreageFrequency != 0)
                {
                    // The reset uses the terminal's current SEQ and only the terminal code and AFN
                    // 0x04; it is not registered with TerminalCmmmandManager here.
                    BaseUdpProtocolEntity ent = new BaseUdpProtocolEntity()
                    {
                        TerminalCode = entity.TerminalCode,
                        Afn = 0x04,
                        Seq = terminal.SEQ
                    };
                    ent.Units.Add(new ParameterEntityF13() { SdCarStroreageFrequency = 0 });
                    // The packet goes out through the send buffer to the endpoint the reply came
                    // from, sourceEntity.Point.
                    TerminalSendBuffer.Instance.Push(ent, terminal, sourceEntity.Point);
                }
            } 
            #endregion

            return true;
        }

    }
}
#endregion
