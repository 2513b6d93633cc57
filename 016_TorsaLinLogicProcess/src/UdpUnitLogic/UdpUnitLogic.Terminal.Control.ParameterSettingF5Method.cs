/*
 * Handles the reply to a parameter setting for AFN 4 / FN 16, the setting packet the
 * file-transport handler sends after a DBC transfer. If the reply has a unit under key 1, the
 * terminal's default DBC file name is cleared. The pending command is then looked up in the source
 * context and removed by the reply's Seq.
 */
#region 以下内容为程序自动创建

using TorsaLin.Core;
using TorsaLin.Entities;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities;
using TorsaLin.Utilities.DataAccess;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.UdpUnitLogic
{
    /// <summary>
    /// UDP单元逻辑接口扩展类, 主要应用于装载
    /// 
    /// URL: /Settings/F5
    /// </summary>
    public class ParameterSettingLogicF5Method : IUdpUnitLogic
    {
        private byte _afn = 4;
        /// <summary>
        /// FN 16 (0x0010) matches the FN the file-transport handler puts into its AFN 0x04 setting
        /// packet.
        /// </summary>
        private ushort _fn = 16;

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

            // The cast throws if the unit is not a ParameterEntityF5. subUnit is not read after
            // this.
            ParameterEntityF5 subUnit = (ParameterEntityF5)tempUnitEntity;
            #endregion

            // This step runs before the command lookup, so the file name is cleared even when the
            // method then returns false.
            if (entity.UnitsDictionary.ContainsKey(1))
            {
                //如果装载成功时，程序中将默认的DBC文件名清空
                terminal.DefaultDBCFileName = string.Empty;
            }

            object o;

            // The key is the numeric AFN joined to "cmd"; with AFN 4 it is "4cmd".
            sourceEntity.ContextDictionary.TryGetValue(this.AFN + "cmd", out o);
            CommandEntity d = o as CommandEntity;
            // If no CommandEntity is stored under that key, the method returns false and the
            // pending command is not removed.
            if (d == null)
                return false;

            // The pending command is removed by the reply's Seq, not by any field of the command
            // found above.
            TerminalCmmmandManager.Instance.RemoveCommandBySEQ(entity.TerminalCode, entity.Seq);
            return true;
        }

    }
}
#endregion
