/*
 * Holds one shared cache of vehicle, protocol and access configuration read through
 * AccessvechileService, and refreshes it on a background task. Start runs one ReLoad on the
 * caller's thread, then a task repeats ReLoad every five minutes while IsRunning stays true.
 * Vehicle rows are keyed by terminal code, and each row is linked to the rows that share its
 * access id or its vehicle id. Protocol and access data are replaced whole on each reload, but the
 * vehicle dictionary is updated in place. Each loader logs a failure and rethrows it.
 */
using TorsaLin.Forward.DAL;
using TorsaLin.Forward.DBEntity;
using torsaLin.Logs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorsaLin.Forward.Caching
{
    public class ConfigCaching
    {
        /// <summary>
        /// Created eagerly; the constructor is private, so Instance is the only way to reach the
        /// cache.
        /// </summary>
        private static readonly ConfigCaching _instance = new ConfigCaching();

        /// <summary>
        /// Set to true inside the started task, not in Start; setting IsRunning to false ends
        /// DoWork after its current sleep.
        /// </summary>
        private bool _isRunning;

        public static ConfigCaching Instance { get { return _instance; } }

        AccessvechileService accessvechileService = new AccessvechileService();

        #region 属性和字段

        /// <summary>
        /// A reload adds or replaces entries here and removes those whose terminal code was not
        /// loaded.
        /// </summary>
        ConcurrentDictionary<uint, Accessvechile> accessvechileDic = new ConcurrentDictionary<uint, Accessvechile>();

        public ConcurrentDictionary<uint, Accessvechile> AccessvechileDic
        {
            get { return accessvechileDic; }
            private set { accessvechileDic = value; }
        }
        ConcurrentDictionary<long, ProtocolConfigureEntity> protocolConfigureEntityDic = new ConcurrentDictionary<long, ProtocolConfigureEntity>();

        List<ProtocolConfigureEntity> protocolConfigList = new List<ProtocolConfigureEntity>();

        public List<ProtocolConfigureEntity> ProtocolConfigList
        {
            get { return protocolConfigList; }
            private set { protocolConfigList = value; }
        }
        List<Accessinformation> accessinformationList = new List<Accessinformation>();

        public List<Accessinformation> AccessinformationList
        {
            get { return accessinformationList; }
            private set { accessinformationList = value; }
        }
        #endregion

        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                _isRunning = value;
            }
        }

        public ConcurrentDictionary<long, ProtocolConfigureEntity> ProtocolConfigureEntityDic
        {
            get
            {
                return protocolConfigureEntityDic;
            }
            private set
            {
                protocolConfigureEntityDic = value;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private ConfigCaching() { }

        /// <summary>
        /// 启动自动加载数据线程
        /// </summary>
        public void Start()
        {
            if (!_isRunning)
            {
                // This first load runs on the caller's thread, so a load error reaches the caller
                // of Start and no background task is started.
                ReLoad();
                Task.Factory.StartNew(() =>
                {
                    _isRunning = true;
                    // DoWork reloads at once, so the data is loaded twice at startup.
                    DoWork();
                });
            }
        }

        /// <summary>
        /// 重新加载数据
        /// </summary>
        public void ReLoad()
        {
            LoadAccessvechileData();
            LoadProtocolConfigureData();
            LoadAccessinformationData();
        }

        private void DoWork()
        {
            // A loader logs its own failure; the loop goes on and retries after the next sleep.
            while (_isRunning)
            {
                try
                {
                    ReLoad();
                }
                catch (Exception)
                {
                }
                //5分钟加载一次
                System.Threading.Thread.Sleep(1000 * 60 * 5);
            }
        }

        /// <summary>
        /// 加载接入协议配置表
        /// </summary>
        public void LoadAccessinformationData()
        {
            try
            {
                AccessinformationList = accessvechileService.GetAccessinfomationList();
            }
            catch (Exception ex)
            {

                LogProvider.Create().Write(EventType.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// 加载协议配置列表，以及组织成字典形式
        /// </summary>
        public void LoadProtocolConfigureData()
        {
            try
            {
                ProtocolConfigList = accessvechileService.GetProtocolConfigureList();
                // Both references are swapped, so a reader holding the old list or dictionary
                // keeps the old snapshot.
                ProtocolConfigureEntityDic = accessvechileService.GetProtocolConfigureDic();
            }
            catch (Exception ex)
            {

                LogProvider.Create().Write(EventType.Exception, ex);
                throw;
            }
        }

        /// <summary>
        /// 从数据库加载接入车辆列表,组织成字典形式
        /// </summary>
        public void LoadAccessvechileData()
        {
            try
            {
                List<Accessvechile> list = accessvechileService.GetAccessvechile();
                // With rows A(access 1, vehicle 10), B(access 1, vehicle 11) and C(access 2,
                // vehicle 10), A's DicVehicle gets 10→A and 11→B, and its DicAccessinfor gets 1→A
                // and 2→C. The work grows with the square of the row count.
                foreach (var item in list)
                {
                    //通过接入信息分组,并将车辆信息放到集合中
                    List<Accessvechile> listVehicleMaxGroup = list.Where(p => { return p.ACCESSINFORID == item.ACCESSINFORID; }).ToList();
                    // TryAdd keeps the first row for a key and skips later duplicates.
                    listVehicleMaxGroup.ForEach(o => item.DicVehicle.TryAdd(o.VEHICLEID, o));
                    //通过车辆id分组,并将接入信息放到集合中
                    List<Accessvechile> listAccessInforGroup = list.Where(p => { return p.VEHICLEID == item.VEHICLEID; }).ToList();
                    listAccessInforGroup.ForEach(o => item.DicAccessinfor.TryAdd(o.ACCESSINFORID, o));
                    // A row without a terminal code still appears in other rows' dictionaries but
                    // gets no entry of its own.
                    if (item.TERMINALCODE != null)
                    {
                        uint terminalCodel = (uint)item.TERMINALCODE;
                        // When rows share a terminal code, the last one in the list is the one
                        // kept.
                        AccessvechileDic.AddOrUpdate(terminalCodel, item, (k, v) => { return item; });
                    }
                }
                HashSet<uint> loadedCodes = new HashSet<uint>(list.Where(p => p.TERMINALCODE != null).Select(p => (uint)p.TERMINALCODE));
                foreach (uint key in AccessvechileDic.Keys)
                {
                    if (!loadedCodes.Contains(key))
                    {
                        Accessvechile removed;
                        AccessvechileDic.TryRemove(key, out removed);
                    }
                }
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Exception, ex);
                throw;
            }
        }


    }
}
