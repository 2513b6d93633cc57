/*
 * Handles a fault-status unit from the terminal. Status 1 pushes a closing FaultEntity into the
 * fault buffer and writes a debug log, status 2 only writes a debug log, and any other status is
 * ignored. The method returns false only when the packet has no unit for this FN; every other path
 * returns true.
 */
#region 以下内容为程序自动创建
using System;

using TorsaLin.Entities;
using TorsaLin.Entities.UnitEntities;
using torsaLin.Logs;
using TorsaLin.Utilities;
using TorsaLin.Utilities.DataAccess;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Entities.DataEntities;
using TorsaLin.DataProvider.Buffer;

namespace TorsaLin.Core.Test.UdpUnitLogic
{
    /// <summary>
    /// UDP单元逻辑接口扩展类, 主要应用于故障监控延迟判断
    /// 
    /// URL: /Test/VehicleFaultLogicF3Method.
    /// </summary>
    public class VehicleFaultLogicF3Method : IUdpUnitLogic
    {
        #region 属性集
        /// <summary>
        /// UDP协议功能码
        /// </summary>
        public byte AFN { get { return this._afn; } set { this._afn = value; } }

        /// <summary>
        /// UDP协议应用功能码
        /// </summary>
        public ushort FN { get { return this._fn; } set { this._fn = value; } }

        private byte _afn = 0x0020;
        /// <summary>
        /// FN 0x0004 is the key used to find this handler's unit in UnitsDictionary.
        /// </summary>
        private ushort _fn = 0x0004;

        /// <summary>
        /// 动态调用更新版本
        /// </summary>
        public int Ver { get { return 0; } }

        private static string summary = string.Empty;

        /// <summary>
        /// 命令的简单描述信息
        /// </summary>
        public string Summary { get { return summary; } }
        #endregion

        #region 虚方法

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

            #region 提取处理单元
            entity.UnitsDictionary.TryGetValue(this.FN, out tempUnitEntity);
            if (tempUnitEntity == null)
            {
                return false;
            }

            // The cast throws if the unit under this FN is not a VehicleFaultEntityF3.
            VehicleFaultEntityF3 subUnit = (VehicleFaultEntityF3)tempUnitEntity;
            #endregion
            // Status values other than 1 and 2 match no case, so nothing is buffered or logged and
            // true is returned.
            switch (subUnit.Status)
            {
                case 1:
                    // This record has an empty fault code, BeginTime set to DateTime.MinValue,
                    // EndTime set to the server's current time and EventFlag -1. Unlike the F1
                    // handler, it sets no GUID and no CarID.
                    FaultEntity sendEntity = new FaultEntity()
                    {
                        FaultCode = string.Empty,
                        BeginTime = DateTime.MinValue,
                        EndTime = DateTime.Now,
                        TerminalCode = entity.TerminalCode,
                        EventFlag = -1,
                    };
                    FaultBuffer.Create().Push(sendEntity);
                    // The entity is pushed before the log is written, so a failing logger cannot
                    // stop the record from reaching the buffer.
                    LogProvider.Create().Write(EventType.Debug, string.Format("{0},故障码因掉电等异常结束.", 101));
                    break;
                case 2:
                    // Status 2 only writes a log; no FaultEntity is created.
                    LogProvider.Create().Write(EventType.Debug, string.Format("{0},故障码记录缓冲区溢出报警.", 101));
                    break;
            }

            return true;
        }
        #endregion
    }
}
#endregion
