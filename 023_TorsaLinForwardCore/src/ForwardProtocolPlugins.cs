/*
 * Keeps a process-wide registry of IForwardProtocolPlugin instances, keyed first by target
 * database type and then by version, and reached through the static PluginsInstance. Constructing
 * that singleton runs InitFullDic. InitFullDic gathers the base assemblies, its own assembly and
 * every .dll in the plugin folder and its direct subfolders. It instantiates each concrete plugin
 * type once and swaps in a freshly built dictionary. A FileSystemWatcher on the plugin folder runs
 * InitFullDic again on each change, delete or rename, and GetProtocolPlugin reads whichever
 * dictionary is current at the time.
 */
using torsaLin.Logs;
using TorsaLin.Forward.DBEntity;
using TorsaLin.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace TorsaLin.Forward.Core
{
    /// <summary>
    ///  协议插件帮助类,加载所有的协议插件
    /// </summary>
    public class ForwardProtocolPlugins
    {
        /// <summary>
        /// 路径
        /// </summary>
        public const string Path = "plugin";
        /// <summary>
        /// 用于监视插件是否发生变化,则重新加载类型
        /// </summary>
        protected FileSystemWatcher Watch = new FileSystemWatcher();
        /// <summary>
        /// 标记是否开启了加载DLL的计算
        /// </summary>
        private bool IsRunInitFullDicMethod = false;
        /// <summary>
        /// 插件的概括  目标类型-插件-最新的插件
        /// </summary>
        protected ConcurrentDictionary<long, ConcurrentDictionary<double, IForwardProtocolPlugin>>
            Plugins = new ConcurrentDictionary<long, ConcurrentDictionary<double, IForwardProtocolPlugin>>();

        /// <summary>
        /// 构造成员变量-加入基础程序集的类型
        /// </summary>
        private List<Assembly> baseAssembly = new List<Assembly>();

        /// <summary>
        /// 插件单例
        /// </summary>
        private static readonly ForwardProtocolPlugins _pluginsInstance = new ForwardProtocolPlugins();

        /// <summary>
        /// 插件的概括
        /// </summary>
        public ForwardProtocolPlugins()
        {
            Init();


        }

        /// <summary>
        /// 插件的概括
        /// </summary>
        public static ForwardProtocolPlugins PluginsInstance => _pluginsInstance;

        /// <summary>
        /// 初始化
        /// </summary>
        protected void Init()
        {
            InitProtocols();
        }

        /// <summary>
        /// 加载插件重复加载锁
        /// </summary>
        private object LockLoadDll = new object();
        /// <summary>
        /// 初始化插件,判断是否需要加载dll 解析插件
        /// </summary>
        private void InitProtocols()
        {

            //启动插件监视器,对plugin文件夹进行监控
            Watch.Filter = "*.*";
            // Only Changed, Deleted and Renamed are handled; Created is not subscribed.
            Watch.Changed += WatchChanged;
            Watch.Deleted += WatchChanged;
            Watch.Renamed += WatchChanged;
            Watch.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
            //初始化 全部插件
            InitFullDic();
        }

        /// <summary>
        /// 获取TargetDBType一样的插件
        /// </summary>
        /// <param name="targetDbType"></param>
        /// <param name="ver">指定的插件版本</param>
        /// <returns></returns>
        public IForwardProtocolPlugin GetProtocolPlugin(long targetDbType, double ver = -1)
        {
            // Example: with versions 1.0, 1.2 and 2.0 registered for a type, ver -1 returns the
            // 2.0 plugin, ver 1.2 returns that exact entry and ver 1.5 returns null. An unknown
            // type also returns null.
            if (Plugins.TryGetValue(targetDbType, out ConcurrentDictionary<double, IForwardProtocolPlugin> dic))
            {
                IForwardProtocolPlugin plugin;
                if (ver == -1)
                {
                    return dic.OrderByDescending(p => p.Key).Select(p => p.Value).FirstOrDefault();
                }
                dic.TryGetValue(ver, out plugin);
                return plugin;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 构造成员变量-加入基础程序集的类型
        /// </summary>
        public List<Assembly> BaseAssembly => baseAssembly;

        /// <summary>
        /// 监视器修改之后执行的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WatchChanged(object sender, FileSystemEventArgs e)
        {
            // Each watcher event triggers a full rescan on the watcher's thread. A file operation
            // that raises several events therefore rebuilds the registry several times.
            InitFullDic();
            LogProvider.Create().Write(EventType.Debug, "插件模块已经重新加载完毕");
        }

        /// <summary>
        /// 初始化插件,全插件
        /// </summary>
        public void InitFullDic()
        {
            lock (LockLoadDll)
            {
                if (IsRunInitFullDicMethod)
                {
                    return;
                }
            }
            // Plugins are collected in assembly order: base assemblies, this assembly, top-level
            // plugin dlls, then subfolder dlls by folder name. FullDictionary depends on this
            // order when it resolves duplicates.
            List<IForwardProtocolPlugin> lst = new List<IForwardProtocolPlugin>();

            // Interfaces count as abstract, so only concrete classes pass. The interface is
            // matched by its full name.
            Func<Type, bool> func = p => !p.IsAbstract && p.GetInterface(typeof(IForwardProtocolPlugin).FullName) != null;
            //查找插件的地址
            List<Assembly> assList = new List<Assembly>();
            string basePath = AppDomain.CurrentDomain.BaseDirectory;
            // BaseAssembly is still empty during the first scan, which the constructor runs.
            // Assemblies added to it are only picked up by a later InitFullDic call.
            assList.AddRange(baseAssembly);
            assList.Add(GetType().Assembly);
            //优先加载 dll 类型 根目录下的plugin文件夹,加载文件夹下 直接的dll 加载 
            if (Directory.Exists(basePath + "/" + Path))
            {
                //插件 文件夹信息
                basePath += "/" + Path;
                //设置文件监视器的目录并开启监视
                Watch.Path = basePath;
                // The watcher raises events only once Path is set and EnableRaisingEvents is on.
                // That happens on the first scan that finds or creates the folder.
                Watch.EnableRaisingEvents = true;
                DirectoryInfo plugins = new DirectoryInfo(basePath);
                foreach (var fi in plugins.GetFiles())
                {
                    if (fi.Extension.ToLower() == ".dll")
                    {
                        try
                        {
                            // Each dll waits 300 ms before it is read, so ten dlls add about three
                            // seconds to a scan.
                            Thread.Sleep(300);//写出条件,会导致IE 类型无法读取指定区域
                            // Loading from a byte array leaves no handle on the file. Such an
                            // assembly reports an empty Location, which FullDictionary uses to
                            // tell plugin-folder types from those loaded from disk.
                            var array = File.ReadAllBytes(fi.FullName);
                            assList.Add(Assembly.Load(array));

                        }
                        catch (Exception ex)
                        {
                            // A dll that fails to read or load is logged and skipped, and the scan
                            // continues.
                            LogProvider.Create().Write(EventType.Error, "加载失败" + ex);

                        }

                    }
                }
                //查找plugin顶层文件夹所有dll 类型并且进行load

                var dirs = plugins.GetDirectories().OrderBy(p => p.Name);
                //在plugin 下的所有目录执行 由于设计删除重复的插件类型缓存,所以需要指定插件 加载顺序
                foreach (var dir in dirs)
                {
                    // Only files directly inside each subfolder are read; deeper folders are not
                    // scanned.
                    foreach (var fi in dir.GetFiles())
                    {
                        if (fi.Extension.ToLower() == ".dll")
                        {
                            try
                            {
                                Thread.Sleep(300);//写出条件,会导致IE 类型无法读取指定区域
                                var array = File.ReadAllBytes(fi.FullName);
                                assList.Add(Assembly.Load(array));

                            }
                            catch (Exception ex)
                            {
                                LogProvider.Create().Write(EventType.Error, "加载失败" + ex);

                            }

                        }
                    }
                }
            }
            else
            {
                try
                {
                    // A freshly created folder is empty, so this scan loads no plugin dlls. The
                    // watcher then reacts to files that arrive later.
                    Directory.CreateDirectory(basePath + "/" + Path);
                    Watch.Path = basePath + "/" + Path;
                    Watch.EnableRaisingEvents = true;

                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Error, "创建扫描件目录" + basePath + "/" + Path + "失败,请检查文是否有创建权限 \r\n" + ex);

                }

            }

            foreach (var item in assList)//程序集加载完毕
            {
               
                try{
                // GetTypes throws ReflectionTypeLoadException when some types cannot load. In that
                // case no type from this assembly is added, while the remaining assemblies are
                // still scanned.
                foreach (var type in item.GetTypes().Where(func))
                {
                  // Each plugin type needs a public parameterless constructor. ForwardProcess
                  // later creates its own instance by this object's type.
                  IForwardProtocolPlugin fp = (IForwardProtocolPlugin)Activator.CreateInstance(type);
                   lst.Add(fp);
                }
                }catch(ReflectionTypeLoadException ex){
                  LogProvider.Create().Write(EventType.Warning, GetType().Name + " ,加载接口 IForwardProtocolPlugin异常,估计可能的原因是,接口进行了修改旧版本不支持新增加的扩展或者方法.\r\n 如果确认新的扩展已经支持最新接口,则忽略此消息\r\n" + ex);
                }
         
            }
            //获取到类型 即IForwardProtocolPlugin 类的数据 转换到字典内
            var newPlugins = new ConcurrentDictionary<long, ConcurrentDictionary<double, IForwardProtocolPlugin>>();
            FullDictionary<IForwardProtocolPlugin>(ref newPlugins, lst);
            // The new dictionary replaces the old one in a single assignment. GetProtocolPlugin
            // therefore sees either the old or the new complete map, never a half-filled one.
            Plugins = newPlugins;

            lock (LockLoadDll)
            {
                IsRunInitFullDicMethod = false;
            }
        }

        /// <summary>
        /// 插件类型填充,会对比是否相同如果相同并且第一个包含Location属性,因为代理ICommUpdateConfig接口的类是不带Location属性的类.仅仅是代理对象 不能覆盖
        /// </summary>
        private void FullDictionary<T>(ref ConcurrentDictionary<long, ConcurrentDictionary<double, T>> plugins, List<T> listForwardProtocolPlugin)
            where T : IForwardProtocolPlugin
        {
            // Because the dictionary is passed by ref, a null one is replaced by a new one that
            // the caller sees. InitFullDic always passes a new, empty dictionary.
            if (plugins == null)
            {
                plugins = new ConcurrentDictionary<long, ConcurrentDictionary<double, T>>();
            }
            foreach (var item in listForwardProtocolPlugin)
            {
                // Entries are grouped by TargetDBType and then by Ver, and the first plugin for a
                // pair is added as is.
                plugins.TryGetValue(item.TargetDBType, out ConcurrentDictionary<double, T> plugincon);
                if (plugincon != null)
                {
                    if (!plugincon.ContainsKey(item.Ver))
                    {
                        plugincon.TryAdd(item.Ver, item);
                    }
                    else
                    {
                        //如果含有相同版本则,覆盖旧版本插件实体,使用最后加载的 插件实体
                       var repeat=plugincon[item.Ver];
                        //代理类(如 ICommUpdateConfig 接口的代理)的 Location 为空,则直接替换
                        if (string.IsNullOrEmpty(repeat.GetType().Assembly.Location))
                        {
                            // The duplicate rule: an entry with an empty Location is always
                            // replaced, and a newcomer with a non-empty Location always replaces.
                            // Among byte-loaded dlls the last one loaded wins, for example
                            // subfolder "b" over "a". A byte-loaded duplicate never displaces one
                            // loaded from disk.
                            plugincon[item.Ver] = item;
                        }
                        //如果新插件非代理 则执行替换
                        if (!string.IsNullOrEmpty(item.GetType().Assembly.Location))
                        {
                            plugincon[item.Ver] = item;
                        }
                    }

                }
                else
                {
                    plugincon = new ConcurrentDictionary<double, T>();
                    plugincon.TryAdd(item.Ver, item);//添加到版本指定处
                    plugins.TryAdd(item.TargetDBType, plugincon);//已经初始化过
                }

            }
        }
    }
}
