/*
 * Handles a vehicle fault report unit. It takes the unit stored under FN from the parsed packet
 * and looks up the car id bound to the reporting terminal in the contacts cache. Each reported
 * fault becomes a FaultEntity with a new GUID, and each one is pushed to the shared fault buffer.
 * It returns false only when the packet has no unit for this FN; otherwise it returns true, even
 * when the unit lists no faults.
 */
#region 以下内容为程序自动创建
using System;
using System.Collections.Generic;
using System.Linq;

using TorsaLin.Entities;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities;
using TorsaLin.Utilities.DataAccess;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;
using TorsaLin.DataProvider.Cache;
using TorsaLin.Entities.DataEntities;
using TorsaLin.DataProvider.Buffer;

namespace TorsaLin.Core.Test.UdpUnitLogic
{
    /// <summary>
    /// UDP单元逻辑接口扩展类, 主要应用于故障信息上送
    /// 
    /// URL: /Test/VehicleFaultLogicF1Method.
    /// </summary>
    public class VehicleFaultLogicF1Method : IUdpUnitLogic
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

        /// <summary>
        /// The AFN/FN pair selects which incoming unit this handler takes; FN is also the key used
        /// to find that unit in UnitsDictionary.
        /// </summary>
        private byte _afn = 0x0020;
        private ushort _fn = 0x0001;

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
            // When the key is missing, TryGetValue leaves tempUnitEntity null, so the null check
            // below covers both a missing key and a stored null.
            entity.UnitsDictionary.TryGetValue(this.FN, out tempUnitEntity);
            if (tempUnitEntity == null)
            {
                return false;
            }

            // The cast throws if the unit stored under this FN is not a VehicleFaultEntityF1.
            VehicleFaultEntityF1 subUnit = (VehicleFaultEntityF1)tempUnitEntity;
            #endregion
            // carid stays 0 when the terminal code has no binding in the cache, and that 0 is
            // written into every FaultEntity.
            long carid = 0;
            if (DataCacheControler.Create().BndCarContactsCache.BindinfoDictionary.ContainsKey(entity.TerminalCode))
            {
                carid = (long)DataCacheControler.Create().BndCarContactsCache.BindinfoDictionary[entity.TerminalCode].Carid;
            }
            // Select is lazy, so each GUID is created when the foreach below enumerates it;
            // enumerating enums a second time would produce new GUIDs. EndTime is taken from the
            // item's EndlessTime.
            IEnumerable<FaultEntity> enums = subUnit.FaultEnities.Select(item => new FaultEntity()
            {
                GUID = Guid.NewGuid().ToString(),
                FaultCode = item.FaultCode,
                BeginTime = item.BeginTime,
                EndTime = item.EndlessTime,
                EventFlag = (int)item.EventFlag,
                TerminalCode = entity.TerminalCode,
                FMI = item.FMI,
                SA = item.SA,
                SPN = item.SPN,
                CarID = carid
            });
            // Faults are pushed one at a time; an empty FaultEnities pushes nothing and the method
            // still returns true.
            foreach (var item in enums)
            {
                FaultBuffer.Create().Push(item);
            }

            return true;
        }
        #endregion
    }
}
#endregion
