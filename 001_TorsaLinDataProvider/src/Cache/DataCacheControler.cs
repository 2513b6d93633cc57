/*
 * Holds the main server's caches: the car/driver/contact cache, and the terminal cache it starts
 * with it. InitTerminalStatus sets every registered terminal off-line in the database (at start,
 * before any terminal logs in).
 */
using System;
using System.Linq;
using torsaLin.Logs;
using TorsaLin.Entities.DataEntities;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.DataProvider.Cache
{
    /// <summary>
    /// 缓存控制
    /// </summary>
    public class DataCacheControler
    {
        private static DataCacheControler _instance;

        public static DataCacheControler Create()
        {
            return _instance ?? (_instance = new DataCacheControler());
        }

        private DataCacheControler()
        {
            BaseTerminalCache.Create();
            BndCarContactsCache = new BindCarContactsCache();
        }

        /// <summary> 车辆绑定、驾驶员、联系人缓存
        /// </summary>
        public BindCarContactsCache BndCarContactsCache { get; private set; }

        /// <summary>
        /// 所有终端置为离线
        /// </summary>
        public bool InitTerminalStatus()
        {
            try
            {
                var offline = DbProvider.Create().Query(new TerminalBaseConfigEntity())
                    .Select(p => (BaseDataEntity)new TerminalLoginStatusEntity { TerminalCode = p.TerminalCode, Status = 0 }).ToList();
                return offline.Count == 0 || DbProvider.Create().Update(offline);
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Error, "初始化终端上下线状态失败," + ex);
                return false;
            }
        }
    }
}
