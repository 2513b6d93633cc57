/*
 * The registered terminals (TerminalBaseConfigEntity by terminal code), read from the database
 * when the cache is first created and again every OptionConfig.CachedRefresh seconds. Query gives
 * null for a terminal that is not registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using torsaLin.Logs;
using TorsaLin.Entities.DataEntities;
using TorsaLin.Utilities;

namespace TorsaLin.DataProvider.Cache
{
    /// <summary>
    /// 终端基础配置缓存
    /// </summary>
    public class BaseTerminalCache
    {
        private static BaseTerminalCache _instance;

        private Dictionary<uint, TerminalBaseConfigEntity> _terminals = new Dictionary<uint, TerminalBaseConfigEntity>();

        public static BaseTerminalCache Create()
        {
            return _instance ?? (_instance = new BaseTerminalCache());
        }

        private BaseTerminalCache()
        {
            Load();
            Task.Factory.StartNew(Refresh);
        }

        /// <summary>
        /// 查询终端
        /// </summary>
        public TerminalBaseConfigEntity Query(uint terminalCode)
        {
            TerminalBaseConfigEntity entity;
            _terminals.TryGetValue(terminalCode, out entity);
            return entity;
        }

        /// <summary>
        /// 从数据库加载
        /// </summary>
        public void Load()
        {
            try
            {
                _terminals = DbProvider.Create().Query(new TerminalBaseConfigEntity())
                    .Cast<TerminalBaseConfigEntity>().ToDictionary(p => p.TerminalCode);
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Error, "加载终端基础配置失败," + ex);
            }
        }

        private void Refresh()
        {
            while (true)
            {
                Thread.Sleep(CoreConfig.Create().OptionConfig.CachedRefresh * 1000);
                Load();
            }
        }
    }
}
