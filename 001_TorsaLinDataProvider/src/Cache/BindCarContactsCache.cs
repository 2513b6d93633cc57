/*
 * The car bindings (by terminal code), drivers (by the driver id terminals report) and SOS
 * contacts, read from the database when created and again every OptionConfig.CachedRefresh
 * seconds.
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
    /// 车辆绑定、驾驶员、联系人缓存
    /// </summary>
    public class BindCarContactsCache
    {
        public BindCarContactsCache()
        {
            BindinfoDictionary = new Dictionary<uint, View_X_Bindinginfor>();
            UsersDic = new Dictionary<string, X_USER>();
            ContactsList = new List<X_CONTACTS>();
            Load();
            Task.Factory.StartNew(Refresh);
        }

        /// <summary> 终端车辆绑定
        /// </summary>
        public Dictionary<uint, View_X_Bindinginfor> BindinfoDictionary { get; private set; }

        /// <summary> 驾驶员
        /// </summary>
        public Dictionary<string, X_USER> UsersDic { get; private set; }

        /// <summary> 联系人
        /// </summary>
        public List<X_CONTACTS> ContactsList { get; private set; }

        /// <summary>
        /// 从数据库加载
        /// </summary>
        public void Load()
        {
            try
            {
                BindinfoDictionary = DbProvider.Create().Query(new View_X_Bindinginfor()).Cast<View_X_Bindinginfor>()
                    .GroupBy(p => p.TerminalCode).ToDictionary(p => p.Key, p => p.First());
                UsersDic = DbProvider.Create().Query(new X_USER()).Cast<X_USER>()
                    .Where(p => p.USERID != null).GroupBy(p => p.USERID).ToDictionary(p => p.Key, p => p.First());
                ContactsList = DbProvider.Create().Query(new X_CONTACTS()).Cast<X_CONTACTS>().ToList();
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Error, "加载车辆绑定、联系人失败," + ex);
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
