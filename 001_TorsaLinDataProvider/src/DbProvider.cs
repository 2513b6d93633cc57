/*
 * The main server's database access. Init registers one module per row type in
 * DbAccessModuleDictionary under the InterfaceId its rows carry; Write, Update and Query hand each
 * row to the module of its InterfaceId. The modules reach the database of options.conf `db`
 * through Oracle.DataAccess.Client.
 */
using System.Collections.Generic;
using System.Linq;
using torsaLin.Logs;
using TorsaLin.DataProvider.DbModule;
using TorsaLin.Entities.DataEntities;
using TorsaLin.Utilities.DataAccess;
using TorsaLin.Utilities.Dictionary;

namespace TorsaLin.DataProvider
{
    /// <summary>
    /// 数据库访问
    /// </summary>
    public class DbProvider : IOperate
    {
        private static DbProvider _instance;

        /// <summary>
        /// Returns the stored instance after the first call; Init must run on it before Write,
        /// Update or Query can find any module.
        /// </summary>
        public static DbProvider Create()
        {
            return _instance ?? (_instance = new DbProvider());
        }

        public ushort InterfaceId
        {
            // Zero: the provider dispatches by its rows' ids and is not itself one of the modules
            // Init registers.
            get { return 0; }
        }

        /// <summary>
        /// 注册各数据表的模块
        /// </summary>
        public bool Init()
        {
            // Each module registers under its row type's InterfaceId. REALSTATUS, REALCOORDINATE,
            // REALDATA and TERMINALLOGINSTATUS hold one row per terminal, so Write updates before
            // inserting; Update on TERMINALALARM and TERMINALBASECONFIG only sets ENDTIME or
            // FIRMWAREVER of existing rows; TERMINALBASECONFIG's QueryAll lets an empty entity
            // read every terminal; DBC usage records are read from a view, newest first.
            var modules = new IOperate[]
            {
                new TableModule<HistoryDataEntity>("HISTORYDATA"),
                new TableModule<RealStatusEntity>("REALSTATUS") { Keys = new[] { "TERMINALCODE" }, WriteUpdates = true },
                new TableModule<RealCoordinateEntity>("REALCOORDINATE") { Keys = new[] { "TERMINALCODE" }, WriteUpdates = true },
                new TableModule<RealDataEntity>("REALDATA") { Keys = new[] { "TERMINALCODE" }, WriteUpdates = true },
                new TableModule<TerminalAlarmStatus>("TERMINALALARM") { Keys = new[] { "TERMINALCODE", "ALARMTYPE", "BEGINTIME" }, UpdateColumns = new[] { "ENDTIME" }, UpdateInserts = false },
                new TableModule<TerminalLoginStatusEntity>("TERMINALLOGINSTATUS") { Keys = new[] { "TERMINALCODE" }, WriteUpdates = true },
                new TableModule<TerminalBaseConfigEntity>("TERMINALBASECONFIG") { Keys = new[] { "TERMINALCODE" }, UpdateColumns = new[] { "FIRMWAREVER" }, UpdateInserts = false, QueryAll = true },
                new TableModule<DbcTerminalUseredRecordEntity>("DBCTERMINALUSEDRECORD") { Keys = new[] { "TERMINALCODE" }, QueryFrom = "VIEW_DBCTERMINALUSEDRECORD", OrderBy = "BEGINTIME DESC" },
                new DbcVariableModule(),
                new TableModule<FaultEntity>("FAULT"),
                new TableModule<PressKeyAlarmEntity>("PRESSKEYALARM"),
                new SmsSendCountModule(),
                new TableModule<View_X_Bindinginfor>("VIEW_X_BINDINGINFOR"),
                new TableModule<X_USER>("X_USER"),
                new TableModule<X_CONTACTS>("X_CONTACTS"),
            };
            foreach (var module in modules)
            {
                DbAccessModuleDictionary.Create().Add(module.InterfaceId, module);
            }
            return true;
        }

        public bool Write(BaseDataEntity entity)
        {
            return Write(new List<BaseDataEntity> { entity });
        }

        public bool Write(List<BaseDataEntity> entities)
        {
            var result = true;
            // Rows are grouped by InterfaceId so each module gets one batch; a list holding DBC
            // variables (9) and usage records (8) makes two module calls.
            foreach (var group in entities.GroupBy(p => p.InterfaceId))
            {
                var module = GetModule(group.Key);
                // The module call comes before && result, so a failed group does not stop later
                // groups; a group with no module is dropped and makes the result false.
                result = module != null && module.Write(group.ToList()) && result;
            }
            return result;
        }

        public bool Update(BaseDataEntity entity)
        {
            return Update(new List<BaseDataEntity> { entity });
        }

        public bool Update(List<BaseDataEntity> entities)
        {
            var result = true;
            foreach (var group in entities.GroupBy(p => p.InterfaceId))
            {
                var module = GetModule(group.Key);
                // Same rule as Write: every group is tried, and any failure or unknown id makes
                // the result false.
                result = module != null && module.Update(group.ToList()) && result;
            }
            return result;
        }

        public List<BaseDataEntity> Query(BaseDataEntity entity)
        {
            var module = GetModule(entity.InterfaceId);
            // An id with no module gives an empty list, not null, so callers can enumerate the
            // result.
            return module == null ? new List<BaseDataEntity>() : module.Query(entity);
        }

        private static IOperate GetModule(ushort interfaceId)
        {
            // Each miss is logged with the id, once per lookup.
            var module = DbAccessModuleDictionary.Create().Apply(interfaceId);
            if (module == null)
                LogProvider.Create().Write(EventType.Error, string.Format("没有处理接口{0}的数据库模块", interfaceId));
            return module;
        }
    }
}
