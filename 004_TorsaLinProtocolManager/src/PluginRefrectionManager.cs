/*
 * Finds protocol handler types by reflection and builds lookup tables of one shared instance per
 * handler key. InitFullDic loads the host assembly, an optional Entities.dll, every DLL in a
 * "plugin" folder and its direct subfolders, and any assemblies in BaseAssembly. It then creates
 * an instance of each type implementing one of six handler interfaces and merges them into
 * dictionaries keyed by AFN, FN or MSGSEQ, keeping the highest Ver. Each lazy property runs
 * InitFullDic when its table is still null, and a file watcher on the plugin folder reruns it on
 * every change. The Get* methods read the tables under a lock on the same dictionary object that
 * merges write under.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Threading;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities.LogicInterface;

namespace TorsaLin.Protocol.Manager
{
    /// <summary>
    /// Exposes one shared instance through Instance, but the constructor is public, so other
    /// instances with their own tables and watcher can also be built.
    /// </summary>
    public class PluginRefrectionManager : TorsaLin.Utilities.Protocol.IPluginRefrectionManager
    {
        /// <summary>
        /// 静态的单一的对象
        /// </summary>
        /// 
        private static PluginRefrectionManager instance = new PluginRefrectionManager();
        /// <summary>
        /// 安全的构造只读属性
        /// </summary>
        public static TorsaLin.Protocol.Manager.PluginRefrectionManager Instance
        {
            get
            {
                // The static field is created by the type initializer, so the first use of the
                // type runs the constructor and, through it, a full plugin scan.
                return PluginRefrectionManager.instance;
            }
        }

        /// <summary>
        /// Folder name under the application base directory. InitFullDic builds its paths from the
        /// literal "/plugin", not from this constant.
        /// </summary>
        public const string Path = "plugin";
        //如果没有写入方法则不需要写入锁
        private List<Assembly> baseAssembly = new List<Assembly>();
        /// <summary>
        /// Guards only IsRunInitFullDicMethod. The handler dictionaries are locked on themselves.
        /// </summary>
        private object LockLoadDll = new object();

        /// <summary>
        /// The watcher has no Path until InitFullDic finds an existing plugin folder, and it raises
        /// no events until that same step sets EnableRaisingEvents.
        /// </summary>
        protected FileSystemWatcher Watch = new FileSystemWatcher();
        /// <summary>
        /// Set while a scan is running. A second InitFullDic call that starts meanwhile returns at
        /// once instead of waiting.
        /// </summary>
        private bool IsRunInitFullDicMethod = false;
        public PluginRefrectionManager()
        {
            // Created files raise no event, because only Changed, Deleted and Renamed are handled.
            // A copied-in DLL still triggers a reload through the LastWrite change that follows.
            Watch.Filter = "*.*";
            Watch.Changed += new FileSystemEventHandler(this.WatchChanged);
            Watch.Deleted += new FileSystemEventHandler(this.WatchChanged);
            // RenamedEventHandler passes RenamedEventArgs, which derives from FileSystemEventArgs,
            // so the same handler serves all three events.
            Watch.Renamed += new RenamedEventHandler(this.WatchChanged);
            Watch.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
            // Must be assigned before InitFullDic, because the scan copies this object into every
            // IUdpLogic and ITcpLogic it creates. With the order reversed, they would receive
            // null.
            this.ProtocolEntityMethod = new BaseUdpProtocolEntityMethod();
            InitFullDic();
        }

        /// <summary>
        /// 所有插件都依赖的基础方法
        /// </summary>
        protected IBaseUdpProtocolEntityMethod ProtocolEntityMethod { get; set; }

        /// <summary>
        /// 目录改变立即重新初始化插件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void WatchChanged(object sender, FileSystemEventArgs e)
        {
            // Runs on a watcher thread and rescans every assembly for each event. An event that
            // arrives while a scan is running is dropped by the IsRunInitFullDicMethod check, so
            // changes made during that scan are not picked up until a later event.
            InitFullDic();
        }

        /// <summary>
        /// 加载基础程序集合
        /// </summary>
        public List<Assembly> BaseAssembly
        {
            get
            {
                // Callers can add assemblies here before a scan. They are appended after the
                // plugin DLLs, so on an equal Ver their handlers win.
                return this.baseAssembly;
            }
        }






        /// <summary>
        /// Keyed by MSGSEQ. It holds the same ITranslation instances as the terminal table, which
        /// keys them by Afn.
        /// </summary>
        private Dictionary<ushort, ITranslation> translationAPIDictionary;
        /// <summary>
        /// API 面板转换
        /// [API 协议 消息编号][ 面板 ]
        /// </summary>
        public Dictionary<ushort, ITranslation> TranslationApiDictionary
        {
            get
            {
                if (translationAPIDictionary == null)
                {
                    // If another scan is in progress, this nested call returns null at once, so
                    // the field can still be null when it is returned below.
                    InitFullDic();
                }
                return translationAPIDictionary;
            }
        }


        /// <summary>
        /// Keyed by the Afn of each ITranslation.
        /// </summary>
        private Dictionary<byte, ITranslation> translationTreminalDictionary;
        /// <summary>
        /// 终端转换
        /// [Afn][ 面板 ]
        /// </summary>
        public Dictionary<byte, ITranslation> TranslationTreminalDictionary
        {
            get
            {
                if (translationTreminalDictionary == null)
                {
                    InitFullDic();
                }
                return translationTreminalDictionary;
            }
        }




        /// <summary>
        /// Keyed by MSGSEQ. Each ITcpLogic instance has the shared ProtocolEntityMethod and this
        /// manager injected.
        /// </summary>
        private Dictionary<ushort, ITcpLogic> tcpLogicDictionary;
        /// <summary>
        /// 收到TCP请求后流程匹配
        /// [udp协议 ,消息报文编号]
        /// </summary>
        public Dictionary<ushort, ITcpLogic> TcpLogicDictionary
        {
            get
            {
                if (tcpLogicDictionary == null)
                {
                    InitFullDic();
                }
                return tcpLogicDictionary;
            }

        }







        /// <summary>
        /// Keyed by MSGSEQ, with the highest Ver kept per key.
        /// </summary>
        private Dictionary<ushort, ITcpParse> tcpParseDictionary;


        public Dictionary<ushort, ITcpParse> TcpParseDictionary
        {
            get
            {
                if (tcpParseDictionary == null)
                {
                    InitFullDic();
                }
                return tcpParseDictionary;
            }
        }




        /// <summary>
        /// Two levels: AFN, then FN inside it. Readers lock the outer dictionary even when they
        /// read an inner one, because merges write the inner dictionaries under that outer lock.
        /// </summary>
        private Dictionary<byte, Dictionary<ushort, IUdpUnitLogic>> unitLogicMethods; //逻辑方法
        /// <summary>
        /// [ AFN -> [FN -> \n method]]
        /// 获得所有单元的协议解析方法
        /// </summary>
        public Dictionary<byte, Dictionary<ushort, IUdpUnitLogic>> UnitLogicMethods
        {
            get
            {
                if (unitLogicMethods == null)
                {
                    InitFullDic();
                }
                return unitLogicMethods;
            }

        }



        /// <summary>
        /// One IUdpLogic per AFN, chosen by highest Ver.
        /// </summary>
        private Dictionary<byte, IUdpLogic> udpLogicDictionary;
        /// <summary>
        /// 获取所有UDP的业务逻辑方法,支持单一线程的面板操作
        /// [Afn] -> IUdpLogic
        /// </summary>
        public Dictionary<byte, IUdpLogic> UDPLogicDictionary
        {
            get
            {
                if (udpLogicDictionary == null)
                {
                    InitFullDic();
                }
                return  udpLogicDictionary;
            }

        }



        /// <summary>
        /// Same AFN then FN layout as unitLogicMethods, for IUnitMethod instances.
        /// </summary>
        private Dictionary<byte, Dictionary<ushort, IUnitMethod>> _unitMethods;
        /// <summary>
        /// [ AFN -> [FN -> \n method]]
        /// 获得所有单元的协议解析方法
        /// </summary>
        public Dictionary<byte, Dictionary<ushort, IUnitMethod>> UnitMethods
        {
            get
            {
                if (_unitMethods == null)
                {
                    InitFullDic();
                }
                return _unitMethods;
            }
            
        }


        /// <summary>
        /// 初始化方法列表,如果进行了重新初始化则进行了重新的初始话内部变量
        /// </summary>
        /// <returns>返回错误的方法列表</returns>
        public List<IUnitEntity> InitFullDic()
        {
            //加载锁
            lock (LockLoadDll)
            {
                // The flag is tested and set in one locked step, so only one thread can pass here
                // until it is cleared at the end of the scan.
                if (IsRunInitFullDicMethod) { return null; }
                IsRunInitFullDicMethod = true;
            }
            // Nothing is ever added to this list. A completed scan returns it empty, and a skipped
            // call returns null.
            List<IUnitEntity> lisErrorMehtod = new List<IUnitEntity>();
            List<IUnitMethod> lisMethod = new List<IUnitMethod>();
            List<IUdpLogic> lisudpLogic = new List<IUdpLogic>();
            List<IUdpUnitLogic> lisUnitLogic = new List<IUdpUnitLogic>();

            List<ITcpLogic> lisTcpLogic = new List<ITcpLogic>();
            List<ITcpParse> lisTcpParse = new List<ITcpParse>();

            List<ITranslation> lisTranslation = new List<ITranslation>();

            // Types are matched by the interface's full name, not by type identity, through
            // Type.GetInterface. Any class that inherits the interface qualifies, including one
            // whose base class implements it.
            Func<Type, bool> isGetIUnitMethod = p => p.GetInterface(typeof(IUnitMethod).FullName) != null;
            Func<Type, bool> isGetIUdpLogic = p => p.GetInterface(typeof(IUdpLogic).FullName) != null;
            Func<Type, bool> isGetIUdpUnitLogic = p => p.GetInterface(typeof(IUdpUnitLogic).FullName) != null;

            Func<Type, bool> isGetTranslation = p => p.GetInterface(typeof(ITranslation).FullName) != null;

            Func<Type, bool> isGetITcpParse = p => p.GetInterface(typeof(ITcpParse).FullName) != null;
            Func<Type, bool> isGetITcpLogic = p => p.GetInterface(typeof(ITcpLogic).FullName) != null;

            List<Assembly> lisAssembly = new List<Assembly>();

            // Paths are joined by plain concatenation, so "Entities.dll" is found only if this
            // string ends in a directory separator.
            string path = System.AppDomain.CurrentDomain.BaseDirectory;

            // The manager's own assembly is scanned first, so its handlers are the earliest
            // candidates and lose ties on Ver.
            lisAssembly.Add(this.GetType().Assembly);

            if (File.Exists(path + "Entities.dll"))
            {
                byte[] buffer = File.ReadAllBytes(path + "Entities.dll");
                // Loading from a byte array does not keep the file open, so plugin files can be
                // replaced while the program runs. Each rescan loads a fresh copy.
                lisAssembly.Add(Assembly.Load(buffer));
            }


            // Only an existing folder gets the watcher pointed at it and enabled.
            if (Directory.Exists(path + "/plugin"))
            {
                path += "/plugin";
                this.Watch.Path = path;
                this.Watch.EnableRaisingEvents = true;


                DirectoryInfo di = new DirectoryInfo(path);
                foreach (FileInfo file in di.GetFiles())
                {
                    // The extension comparison is lower-cased, so ".DLL" also matches.
                    if (file.Extension.ToLower() == ".dll")
                    {
                        try
                        {
                            // The pause before and after each read adds about 200 ms per DLL. For
                            // example, ten plugin files add roughly two seconds to every scan.
                            Thread.Sleep(100);

                            byte[] buffer = File.ReadAllBytes(file.FullName);
                            lisAssembly.Add(Assembly.Load(buffer));
                            Thread.Sleep(100);
                        }
                        catch (Exception ex)
                        {

                            // A file that cannot be read or loaded is logged and skipped, and the
                            // remaining files are still loaded.
                            torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType .Error , "加载失败" + ex);

                        }
                    }
                }

                // Subfolders are visited in name order and only one level deep; DLLs nested deeper
                // are never loaded. Because later handlers win ties on Ver, folder "b" overrides
                // folder "a" for the same key and version.
                foreach (DirectoryInfo childDi in di.GetDirectories().OrderBy(p => p.Name))
                {
                    foreach (FileInfo file in childDi.GetFiles())
                    {
                        if (file.Extension.ToLower() == ".dll")
                        {
                            try
                            {
                                Thread.Sleep(100);

                                byte[] buffer = File.ReadAllBytes(file.FullName);
                                lisAssembly.Add(Assembly.Load(buffer));
                                Thread.Sleep(100);
                            }
                            catch (Exception ex)
                            {

                                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Error , "加载失败" + ex);

                            }
                        }
                    }
                }
            }
            else
            {
                // A missing folder is created, but the watcher stays disabled for this run. It is
                // enabled only on a later scan that finds the folder.
                try
                { Directory.CreateDirectory(path + "/plugin"); }
                catch (Exception ex)
                {
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType .Error , "创建扫描件目录" + path + "/plugin" + "失败,请检查文是否有创建权限 \r\n" + ex);
                }
            }
            // Base assemblies come last, giving the final load order: host, Entities.dll, plugin
            // root, plugin subfolders, BaseAssembly.
            lisAssembly.AddRange(this.BaseAssembly);

            // Each assembly is scanned six times, once per interface. A type implementing several
            // of the interfaces gets a separate instance for each one.
            foreach (Assembly item in lisAssembly)
            {
                try
                {
                    // Only ReflectionTypeLoadException is caught. It skips this interface for the
                    // whole assembly, while the other five scans still run. Any other exception,
                    // such as one from Activator, leaves InitFullDic.
                    foreach (Type t in item.GetTypes().Where(isGetIUnitMethod))
                    {
                        // Activator.CreateInstance(Type) needs a public parameterless constructor
                        // on each matched type.
                        lisMethod.Add((IUnitMethod)Activator.CreateInstance(t));
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType .Warning ,"PluginRefrectionManager,加载接口 IUnitMethod 异常,估计可能的原因是,接口进行了修改旧版本不支持新增加的扩展或者方法.\r\n 如果确认新的扩展已经支持最新接口,则忽略此消息\r\n" + ex );
                }


                try
                {
                    foreach (Type t in item.GetTypes().Where(isGetIUdpLogic))
                    {
                        IUdpLogic logic = ((IUdpLogic)Activator.CreateInstance(t));
                        // Logic handlers get the shared entity methods and a back reference to
                        // this manager, so they can look up other handlers through the Get*
                        // methods.
                        logic.ProtocolEntityMethod = this.ProtocolEntityMethod;
                        logic.PluginRefrectionManager = (IPluginRefrectionManager)this;
                        lisudpLogic.Add(logic);
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType .Warning ,"PluginRefrectionManager,加载接口 IUdpLogic 异常,估计可能的原因是,接口进行了修改旧版本不支持新增加的扩展或者方法.\r\n 如果确认新的扩展已经支持最新接口,则忽略此消息\r\n" + ex);
                }



                try
                {
                    foreach (Type t in item.GetTypes().Where(isGetIUdpUnitLogic))
                    {
                        // IUdpUnitLogic instances get nothing injected, unlike IUdpLogic and
                        // ITcpLogic.
                        IUdpUnitLogic logic = ((IUdpUnitLogic)Activator.CreateInstance(t));
                        lisUnitLogic.Add(logic);
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType .Warning ,"PluginRefrectionManager,加载接口 IUdpUnitLogic 异常,估计可能的原因是,接口进行了修改旧版本不支持新增加的扩展或者方法.\r\n 如果确认新的扩展已经支持最新接口,则忽略此消息\r\n" + ex);
                }




                try
                {
                    foreach (Type t in item.GetTypes().Where(isGetITcpLogic))
                    {
                        ITcpLogic logic = ((ITcpLogic)Activator.CreateInstance(t));
                        // Same injection as for IUdpLogic, through the property named
                        // UdpProtocolEntityMethod.
                        logic.UdpProtocolEntityMethod = this.ProtocolEntityMethod;
                        logic.PluginRefrectionManager = (IPluginRefrectionManager)this;
                        lisTcpLogic.Add(logic);
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType .Warning , "PluginRefrectionManager,加载接口 ITcpLogic 异常,估计可能的原因是,接口进行了修改旧版本不支持新增加的扩展或者方法.\r\n 如果确认新的扩展已经支持最新接口,则忽略此消息\r\n" + ex);
                }



                try
                {
                    foreach (Type t in item.GetTypes().Where(isGetITcpParse))
                    {
                        // Parsers are created with no injected dependencies.
                        ITcpParse logic = ((ITcpParse)Activator.CreateInstance(t));
                        lisTcpParse.Add(logic);
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType .Warning , "PluginRefrectionManager,加载接口 ITcpParse 异常,估计可能的原因是,接口进行了修改旧版本不支持新增加的扩展或者方法.\r\n 如果确认新的扩展已经支持最新接口,则忽略此消息\r\n" + ex);
                }






                try
                {
                    foreach (Type t in item.GetTypes().Where(isGetTranslation))
                    {
                        // Each translation is added once here, then entered into both the Afn and
                        // the MSGSEQ tables further down.
                        ITranslation tra = ((ITranslation)Activator.CreateInstance(t));
                        lisTranslation.Add(tra);
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType .Warning , "PluginRefrectionManager,加载接口 ITcpParse 异常,估计可能的原因是,接口进行了修改旧版本不支持新增加的扩展或者方法.\r\n 如果确认新的扩展已经支持最新接口,则忽略此消息\r\n" + ex);
                }

            }





            #region 初始化方法 IUnitMethod
            // On the first scan the table is built without a lock. On later scans the new handlers
            // are merged into the existing table under its own lock.
            if (this._unitMethods == null)
            {
                this._unitMethods = new Dictionary<byte, Dictionary<ushort, IUnitMethod>>();


                foreach (IUnitMethod method in lisMethod)
                {
                    IUnitMethod tmpMethod = (IUnitMethod)method;
                    Dictionary<ushort, IUnitMethod> dicFN;
                    // TryGetValue sets dicFN to null on a miss, which is what the null check
                    // relies on.
                    this._unitMethods.TryGetValue(tmpMethod.AFN, out dicFN);
                    if (dicFN == null)
                    {
                        dicFN = new Dictionary<ushort, IUnitMethod>();
                        this._unitMethods.Add(tmpMethod.AFN, dicFN);
                    }
                    IUnitMethod tmpFN;
                    dicFN.TryGetValue(tmpMethod.FN, out tmpFN);
                    if (tmpFN != null)
                    {
                        // A new handler replaces an existing one when its Ver is greater or equal.
                        // For example, AFN 10 / FN 3 with Ver 1 from Entities.dll and Ver 2 from a
                        // plugin leaves the Ver 2 handler. With both at Ver 2, the one loaded
                        // later wins.
                        if (tmpMethod.Ver >= tmpFN.Ver) { 

                            dicFN[tmpMethod.FN] = (IUnitMethod)tmpMethod;
                        }
                    }
                    else
                    {
                        dicFN.Add(tmpMethod.FN, (IUnitMethod)tmpMethod);
                    }
                }
            }
            else
            {
                // Merging only adds or replaces entries and never removes any. A handler whose DLL
                // was deleted stays registered until a newer or equal Ver replaces it.
                lock (_unitMethods)
                {
                    foreach (IUnitMethod method in lisMethod)
                    {
                        IUnitMethod tmpMethod = (IUnitMethod)method;
                        Dictionary<ushort, IUnitMethod> dicFN;
                        this._unitMethods.TryGetValue(tmpMethod.AFN, out dicFN);
                        if (dicFN == null)
                        {
                            dicFN = new Dictionary<ushort, IUnitMethod>();
                            this._unitMethods.Add(tmpMethod.AFN, dicFN);
                        }
                        IUnitMethod tmpFN;
                        dicFN.TryGetValue(tmpMethod.FN, out tmpFN);

                        if (tmpFN != null)
                        {
                            if (tmpMethod.Ver >= tmpFN.Ver)
                            {
                                dicFN[tmpMethod.FN] = (IUnitMethod)tmpMethod;
                            }
                            
                        }
                        else
                        {
                            dicFN.Add(tmpMethod.FN, (IUnitMethod)tmpMethod);
                        }
                    }
                }
            }
            #endregion





            // Each call picks its FullDictionary overload from the dictionary's key type and the
            // generic constraint: AFN/FN nesting for unit logic, AFN for UDP logic, MSGSEQ for
            // TCP.
            FullDictionary<IUdpLogic>(ref this.udpLogicDictionary, lisudpLogic);
            FullDictionary<IUdpUnitLogic>(ref this.unitLogicMethods, lisUnitLogic);

            FullDictionary<ITcpLogic>(ref this.tcpLogicDictionary, lisTcpLogic);
            FullDictionary<ITcpParse>(ref this.tcpParseDictionary, lisTcpParse);



            // The same translation list fills both tables. The API table is keyed by MSGSEQ and
            // the terminal table by Afn, each with its own Ver resolution.
            FullDictionary<ITranslation>(ref translationAPIDictionary, lisTranslation);
            FullDictionary<ITranslation>(ref translationTreminalDictionary, lisTranslation);

            lock (LockLoadDll)
            {
                // Reached only if no uncaught exception occurred above. It reopens InitFullDic to
                // the watcher and to the lazy properties.
                IsRunInitFullDicMethod = false;
            }


            // On a completed scan, the result is always an empty list.
            return lisErrorMehtod;
        }






     
        /// <summary>
        /// Builds or merges a two-level AFN then FN table. If dic is null, a new table is created
        /// and assigned through ref. Otherwise existing entries are updated in place while the
        /// outer dictionary is locked. Ties on Ver go to the later list entry.
        /// </summary>
        protected virtual void FullDictionary<T>(
            ref Dictionary<byte, Dictionary<ushort, T>> dic,
            List<T> lisMethod) where T : IUdpUnitLogic
        {
            #region 读取
            if (dic == null)
            {                                
                dic = new Dictionary<byte, Dictionary<ushort, T>>();

                Dictionary<ushort, T> findfb;
                T tmpFN;

                foreach (var method in lisMethod)
                {
                    T tmpMethod = (T)method;
                    // Each AFN gets its inner FN dictionary the first time it is seen.
                    dic.TryGetValue(tmpMethod.AFN, out findfb);
                    if (findfb == null)
                    {
                        findfb = new Dictionary<ushort, T>();
                        dic.Add(tmpMethod.AFN, findfb);
                    }
                    findfb.TryGetValue(tmpMethod.FN, out tmpFN);
                    if (tmpFN != null)
                    {
                        if (tmpMethod.Ver >= tmpFN.Ver)
                        {
                            findfb[tmpMethod.FN] = tmpMethod;

                        }
                    }
                    else
                    {
                        findfb.Add(tmpMethod.FN, tmpMethod);
                    }
                }
            }
            else //读取写入
            {
                ///在锁里
                lock (dic)
                {
                    Dictionary<ushort, T> findfb;
                    T tmpFN;
                    foreach (var method in lisMethod)
                    {
                        T tmpMethod = (T)method;
                        dic.TryGetValue(tmpMethod.AFN, out findfb);
                        if (findfb == null)
                        {
                            findfb = new Dictionary<ushort, T>();
                            dic.Add(tmpMethod.AFN, findfb);
                        }
                        findfb.TryGetValue(tmpMethod.FN, out tmpFN);
                        if (tmpFN != null)
                        {
                            if (tmpMethod.Ver >= tmpFN.Ver)
                            {
                                findfb[tmpMethod.FN] = tmpMethod;

                            }
                        }
                        else
                        {
                            findfb.Add(tmpMethod.FN, tmpMethod);
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Single-level table keyed by Afn. It follows the same create-or-merge steps and the same
        /// greater-or-equal Ver rule as the nested overload.
        /// </summary>
        protected virtual void FullDictionary<T>(ref Dictionary<byte,T> dic,List<T > lisMethod) where T : IUdpLogic 
        {
            #region 读取
            T tmpFN;
            if (dic == null)
            {

                dic = new Dictionary<byte, T>();

                foreach (var method in lisMethod)
                {
                    T tmpMethod = (T)method;

                        // The existing handler for this Afn is compared by Ver. When Ver is equal,
                        // the later instance replaces it.
                        dic.TryGetValue(tmpMethod.Afn, out tmpFN);
                        if (tmpFN != null)
                        {
                            if (tmpMethod.Ver >= tmpFN.Ver)
                            {
                                dic[tmpMethod.Afn] = tmpMethod;
                            }
                        }
                        else
                        {
                            dic.Add(tmpMethod.Afn,tmpMethod);
                
                        }
                }
            }
            else//读取写入
            {
                ///在锁里
                lock (dic)
                {
                    foreach (var method in lisMethod)
                    {
                        T tmpMethod = (T)method;
                            dic.TryGetValue(tmpMethod.Afn, out tmpFN);
                            if (tmpFN != null)
                            {
                                if (tmpMethod.Ver >= tmpFN.Ver)
                                {
                                    dic[tmpMethod.Afn] = tmpMethod;
                                }
                            }
                            else                            {
                                dic.Add(tmpMethod.Afn, tmpMethod);                
                            }
                    }
                }
            }
            #endregion
        }



        /// <summary>
        /// Fills a MSGSEQ-keyed table of ITcpLogic. Only this overload and the ITcpParse one accept
        /// a ushort key with the matching constraint.
        /// </summary>
        protected virtual void FullDictionary<T>(ref Dictionary<ushort, T> dic, List<T> lisMethod) 
            where T : ITcpLogic
        {
            #region 读取
            T tmpFN;
            if (dic == null)
            {

                dic = new Dictionary<ushort, T>();

                foreach (var method in lisMethod)
                {
                    T tmpMethod = (T)method;
                    dic.TryGetValue(tmpMethod.MSGSEQ, out tmpFN);
                    if (tmpFN != null)
                    {
                        if (tmpMethod.Ver >= tmpFN.Ver)
                        {
                            dic[tmpMethod.MSGSEQ] = tmpMethod;

                        }
                    }
                    else
                    {
                        dic.Add(tmpMethod.MSGSEQ,tmpMethod);
                    }
                }
            }
            else//读取写入
            {
                ///在锁里
                lock (dic)
                {
                    foreach (var method in lisMethod)
                    {
                        T tmpMethod = (T)method;
                        dic.TryGetValue(tmpMethod.MSGSEQ, out tmpFN);
                        if (tmpFN != null)
                        {
                            if (tmpMethod.Ver >= tmpFN.Ver)
                            {
                                dic[tmpMethod.MSGSEQ] = tmpMethod;
                            }
                        }
                        else
                        {
                            dic.Add(tmpMethod.MSGSEQ, tmpMethod);
                        }
                    }
                }
            }
            #endregion
        }




        /// <summary>
        /// The list is typed as ITcpParse, and each element is cast to T. Called with T =
        /// ITcpParse, so the cast always holds.
        /// </summary>
        protected virtual void FullDictionary<T>(ref Dictionary<ushort, T> dic, List<ITcpParse> lisMethod)
             where T : ITcpParse
        {
            #region 读取
            T tmpFN;
            if (dic == null)
            {

                dic = new Dictionary<ushort, T>();

                foreach (var method2 in lisMethod)
                {
                    T tmpMethod = (T)method2;
                    dic.TryGetValue(tmpMethod.MSGSEQ, out tmpFN);
                    if (tmpFN != null)
                    {
                        if (tmpMethod.Ver >= tmpFN.Ver)
                        {
                            dic[tmpMethod.MSGSEQ] = tmpMethod;

                        }
                    }
                    else
                    {
                        dic.Add(tmpMethod.MSGSEQ, tmpMethod);
                    }
                }
            }
            else//读取写入
            {
                ///在锁里
                lock (dic)
                {
                    foreach (var method2 in lisMethod)
                    {
                        T tmpMethod = (T)method2;
                        dic.TryGetValue(tmpMethod.MSGSEQ, out tmpFN);
                        if (tmpFN != null)
                        {
                            if (tmpMethod.Ver >= tmpFN.Ver)
                            {
                                dic[tmpMethod.MSGSEQ] = tmpMethod;

                            }
                        }
                        else
                        {
                            dic.Add(tmpMethod.MSGSEQ, tmpMethod);
                        }
                    }
                }
            }
            #endregion
        }




        /// <summary>
        /// Terminal translation table keyed by Afn. Two translations with the same Afn keep the
        /// higher Ver, or the later one when Ver is equal.
        /// </summary>
        protected virtual void FullDictionary<T>(ref Dictionary<byte, T> dic, List<ITranslation> lisMethod)
            where T : ITranslation
        {
            #region 读取
            T tmpFN;
            if (dic == null)
            {

                dic = new Dictionary<byte, T>();

                foreach (var method2 in lisMethod)
                {
                    T tmpMethod = (T)method2;
                    dic.TryGetValue(tmpMethod.Afn, out tmpFN);
                    if (tmpFN != null)
                    {
                        if (tmpMethod.Ver >= tmpFN.Ver)
                        {
                            dic[tmpMethod.Afn] = tmpMethod;

                        }
                    }
                    else
                    {
                        dic.Add(tmpMethod.Afn, tmpMethod);
                    }
                }
            }
            else//读取写入
            {
                ///在锁里
                lock (dic)
                {
                    foreach (var method2 in lisMethod)
                    {
                        T tmpMethod = (T)method2;
                        dic.TryGetValue(tmpMethod.Afn, out tmpFN);
                        if (tmpFN != null)
                        {
                            if (tmpMethod.Ver >= tmpFN.Ver)
                            {
                                dic[tmpMethod.Afn] = tmpMethod;
                            }
                        }
                        else
                        {
                            dic.Add(tmpMethod.Afn, tmpMethod);
                        }
                    }
                }
            }
            #endregion
        }


        /// <summary>
        /// API translation table keyed by MSGSEQ. It is filled from the same list as the Afn table,
        /// so each instance can appear in both.
        /// </summary>
        protected virtual void FullDictionary<T>(ref Dictionary<ushort, T> dic, List<ITranslation> lisMethod)
            where T : ITranslation
        {
            #region 读取
            T tmpFN;
            if (dic == null)
            {

                dic = new Dictionary<ushort, T>();

                foreach (var method2 in lisMethod)
                {
                    T tmpMethod = (T)method2;
                    dic.TryGetValue(tmpMethod.MSGSEQ, out tmpFN);
                    if (tmpFN != null)
                    {
                        if (tmpMethod.Ver >= tmpFN.Ver)
                        {
                            dic[tmpMethod.MSGSEQ] = tmpMethod;

                        }
                    }
                    else
                    {
                        dic.Add(tmpMethod.MSGSEQ, tmpMethod);
                    }
                }
            }
            else//读取写入
            {
                ///在锁里
                lock (dic)
                {
                    foreach (var method2 in lisMethod)
                    {
                        T tmpMethod = (T)method2;
                        dic.TryGetValue(tmpMethod.MSGSEQ, out tmpFN);
                        if (tmpFN != null)
                        {
                            if (tmpMethod.Ver >= tmpFN.Ver)
                            {
                                dic[tmpMethod.MSGSEQ] = tmpMethod;

                            }
                        }
                        else
                        {
                            dic.Add(tmpMethod.MSGSEQ, tmpMethod);
                        }
                    }
                }
            }
            #endregion
        }





        /// <summary>
        /// 根据AFN和FN获取方法
        /// </summary>
        /// <param name="afn"></param>
        /// <param name="fn"></param>
        /// <returns></returns>
        public IUnitMethod GetMethod(byte afn, ushort fn)
        {
            Dictionary<ushort, IUnitMethod> dicFN;
            // The property is read once, so the lock and the lookup use the same dictionary
            // object, even if a lazy initialisation happens here.
            Dictionary<byte, Dictionary<ushort, IUnitMethod>> unitMethods = this.UnitMethods;
            lock (unitMethods)
            {
                unitMethods.TryGetValue(afn, out dicFN);
                if (dicFN != null)
                {
                    IUnitMethod method;
                    dicFN.TryGetValue(fn, out method);
                    // Returns null when either the AFN or the FN is not registered.
                    if (method != null)
                    {
                        return method;
                    }
                }
            }
            return null;
        }



        public IUdpUnitLogic GetLogicUnitMethod(byte afn, ushort fn)
        {

            Dictionary<ushort, IUdpUnitLogic> dicFN;
                // Each lookup takes the outer dictionary's lock, because merges write the inner FN
                // dictionaries while holding it.
                lock (this.UnitLogicMethods) { this.UnitLogicMethods.TryGetValue(afn, out dicFN); }
            if (dicFN != null)
            {
                IUdpUnitLogic method;
                // The inner read is locked on the outer dictionary again, so it cannot overlap a
                // merge into the same inner dictionary.
                lock (this.UnitLogicMethods) { dicFN.TryGetValue(fn, out method); }
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }



        public IUdpLogic GetUDPLogic(byte afn)
        {
            IUdpLogic m;
            // Returns null when no UDP logic is registered for this AFN.
            lock (this.UDPLogicDictionary) { this.UDPLogicDictionary.TryGetValue(afn, out m); }
            if (m != null){ return m; }
            return null;
        }
        public ITcpLogic GetTcpLogic(ushort MSGSEQ)
        {
            ITcpLogic m;
            // Lookup by message sequence number. Returns null when nothing is registered.
            lock (this.TcpLogicDictionary) { this.TcpLogicDictionary.TryGetValue(MSGSEQ, out m); }
            if (m != null) { return m; }
            return null;
        }


        public ITcpParse GetTcpParse(ushort MSGSEQ)
        {
            ITcpParse m;
            // Locks the same dictionary object that a merge in FullDictionary locks, so a read
            // never overlaps a write there.
            lock (this.TcpParseDictionary) { this.TcpParseDictionary.TryGetValue(MSGSEQ, out m); }
            if (m != null) { return m; }
            return null;
        }

        public ITranslation GetTranslation(byte afn)
        {
            ITranslation m;
            // This byte overload reads the terminal table, keyed by Afn.
            lock (this.TranslationTreminalDictionary) { this.TranslationTreminalDictionary.TryGetValue(afn, out m); }
            if (m != null) { return m; }
            return null;
        }
        public ITranslation GetTranslation(ushort MSGSEQ)
        {
         
            ITranslation m;
            // This ushort overload reads the API table, keyed by MSGSEQ. A caller holding a byte
            // must pass it as ushort to reach this table instead of the terminal one.
            lock (this.TranslationApiDictionary) { this.TranslationApiDictionary.TryGetValue(MSGSEQ, out m); }
            if (m != null) { return m; }
            return null;
        }



    }
}
