/*
 * Handles the terminal status reply (unit F1 under AFN 13). It takes the terminal out of auto mode
 * and, when the reported firmware differs from the cached version, updates the cached version and
 * writes it to the terminal base configuration. A failed database update is logged; the method
 * still returns true.
 */
#region 以下内容为程序自动创建
using System;

using TorsaLin.DataProvider;
using TorsaLin.Entities;
using TorsaLin.Entities.DataEntities;
using TorsaLin.Entities.UnitEntities;
using torsaLin.Logs;
using TorsaLin.Utilities;
using TorsaLin.Utilities.DataAccess;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.UdpUnitLogic
{
    /// <summary>
    /// UDP单元逻辑接口扩展类, 主要应用于登入
    /// 
    /// URL: /QueryStatus/F1
    /// </summary>
    public class QueryStatusLogicF1Method : IUdpUnitLogic
    {
        private byte _afn = 13;
        private ushort _fn = 1;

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

            // The cast throws if the unit under this FN is not a QueryStatusEntityF1.
            QueryStatusEntityF1 subUnit = (QueryStatusEntityF1)tempUnitEntity;

            #endregion
            // Auto mode is cleared on every status reply, whether or not the version changes.
            terminal.IsAuto = false;

            // The in-memory version is set before the database write, so if the write fails it is
            // only logged, and the next report with the same version does not try again.
            if (terminal.Version != subUnit.Fireware)
            {
                terminal.Version = subUnit.Fireware;

                IOperate operate = DbProvider.Create();

                // Only TerminalCode and FirmwareVer are set on this entity before it is passed to
                // Update.
                TerminalBaseConfigEntity entit = new TerminalBaseConfigEntity();
                entit.TerminalCode = terminal.TerminalCode;
                entit.FirmwareVer = subUnit.Fireware;
                if (!operate.Update(entit))
                {
                    LogProvider.Create().Write(EventType.Failure, "更新终端'" + entity.TerminalCode + "'版本信息失败.");
                }
            }

            return true;
        }

    }
}
#endregion
