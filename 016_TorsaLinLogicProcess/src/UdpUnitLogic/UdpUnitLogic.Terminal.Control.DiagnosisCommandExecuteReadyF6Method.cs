/*
 * Acknowledges a diagnosis-ready control unit by setting DiagnosisCommandExecuteState on the unit
 * taken from the packet. It returns false when the packet has no unit under FN and true otherwise;
 * no other state is changed.
 */
#region 以下内容为程序自动创建

using TorsaLin.Entities;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.UdpUnitLogic
{
    /// <summary>
    /// UDP单元逻辑接口扩展类, 主要应用于诊断命令执行就绪校验
    /// 
    /// URL: /Control/F6
    /// </summary>
    public class ControlLogicF6Method : IUdpUnitLogic
    {
        private byte _afn = 5;
        /// <summary>
        /// FN 0x0020 under AFN 5 is the key used to find this handler's unit in UnitsDictionary.
        /// </summary>
        private ushort _fn = 0x0020;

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
            IUnitEntity tempUnitEntity;

            #region 提取处理单元 -------------------------------------
            entity.UnitsDictionary.TryGetValue(this.FN, out tempUnitEntity);
            if (tempUnitEntity == null)
            {
                return false;
            }

            // The cast throws if the unit under this FN is not a ControlEntityF6.
            ControlEntityF6 subUnit = (ControlEntityF6)tempUnitEntity;

            #endregion
            // The flag is set on the unit object held by this packet; the terminal and the caches
            // are not touched.
            subUnit.DiagnosisCommandExecuteState = true;

            return true;
        }
    }
}
#endregion
