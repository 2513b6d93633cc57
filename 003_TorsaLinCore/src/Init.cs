/*
 * Brings up the core at startup: it registers plugin assemblies, initializes the database and
 * object pools, and can sync terminal online state. It then starts data synchronization and
 * creates the general and UDP data buffers. Dowork runs these steps in a fixed order and reports
 * success as a bool, logging any exception instead of throwing it. StartSyncStatus starts the sync
 * point manager on a background task, plus a one-minute timer that retries client connections and
 * forces a garbage collection when private memory grows too large. The static CanRuning flag is
 * shared by the whole process.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using TorsaLin.API.Protocols;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.API.Protocols.Parses;
using TorsaLin.Core.Module;
using TorsaLin.Core.SyncInteractive;
using TorsaLin.DataProvider;
using TorsaLin.DataProvider.Buffer;
using TorsaLin.DataProvider.Cache;
using TorsaLin.Protocol.Manager;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Pool;
using torsaLin.Logs;
using System.Threading.Tasks;

namespace TorsaLin.Core
{
    public class Init
    {

        /// <summary>
        /// Process-wide run flag, initially true; any caller can read or write it through
        /// CanRuning.
        /// </summary>
        private static bool canRuning = true;

        /// <summary>
        /// 是否正在运行
        /// 为false程序退出
        /// </summary>
        public static bool CanRuning
        {
            get { return Init.canRuning; }
            set { Init.canRuning = value; }
        }

        /// <summary>
        /// 应用程序正在系统关闭的事件
        /// </summary>
        public static event EventHandler OnCloseing;




        /// <summary>
        /// 初始化核心模块中的各项工作
        /// </summary>
        /// <returns></returns>
        public bool Dowork()
        {
            try
            {
                LogProvider.Create().Write(EventType.Information, "开始初始化系统");
                // InitFullDic runs only after the two protocol assemblies have been added to
                // BaseAssembly.
                var pluginRefrectionManager = PluginRefrectionManager.Instance;
                var pm = PluginModulesManager.Instance;
                pm.BaseAssembly.Add(typeof(AuthenticationEntity).Assembly);
                pm.BaseAssembly.Add(typeof(Authentication).Assembly);
                pm.InitFullDic();
                DbProvider.Create().Init();
                // The UDP pool holds three entries per configured terminal, e.g. a
                // MaxTerminalCount of 2000 gives 6000; both TCP pools use TcpPoolSize.
                UdpProcessEntityPool.Create().Init(CoreConfig.Create().MaxTerminalCount*3);
                TcpBinaryEntityPool.Create().Init(CoreConfig.Create().TcpPoolSize);
                TcpProcessEntityPool.Create().Init(CoreConfig.Create().TcpPoolSize);

                // Terminal status sync runs only when InitTerminal is exactly 1; a false result
                // becomes an exception, so the catch below logs it and Dowork returns false.
                if (CoreConfig.Create().OptionConfig.InitTerminal == 1)
                {
                    //初始化检测数据库(ney)状态，同步设备状态
                    var result = DataCacheControler.Create().InitTerminalStatus();
                    if (!result)
                    {
                        throw new Exception("初始化检测数据库(ney)状态，同步设备状态失败");
                    }
                    LogProvider.Create().Write(EventType.Information, "初始化所有终端上下线状态....");
                }
                DataCacheControler.Create();
                StartSyncStatus();//数据同步开始

                //这个不能去，要在前面加载首缓存。
                DataBuffer.Create();
                UdpDataBuffer.Create();

                LogProvider.Create().Write(EventType.Information, "初始化系统成功.");
                // The unobserved-task handler is registered only when every step above has
                // succeeded.
                TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            }
            catch (Exception ex)
            {

                LogProvider.Create().Write(EventType.Error, ex);
                return false;
            }
            return true;
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Marking the exception observed keeps the runtime's unobserved-exception policy from
            // acting on it; the aggregate is logged first, then each inner exception separately.
            e.SetObserved();
            LogProvider.Create().Write(EventType.Error, e.Exception);
            e.Exception.InnerExceptions.ToList().ForEach(o=>
            {
                LogProvider.Create().Write(EventType.Error, o);
            });
            
        }

        private void StartSyncStatus()
        {

            SyncStatusConfigManager.Instance.LoadConfig();
            SyncStatusConfigManager.Instance.LocalPointType = SyncPointType.Main;
            // The protocol handler is assigned before Start is queued; Start runs on a pool task
            // and is not awaited, so StartSyncStatus returns at once.
            SyncPointManager.Instance.SyncProtocolHandler = SyncDataInteractiveSupervise.Instance.ProtocolProcess;
            //等待启动
            Task.Factory.StartNew(() =>
            {
                SyncPointManager.Instance.Start();
            });
            var timer = new System.Timers.Timer();
            timer.Interval = 60000;
            timer.Elapsed += (s, e) =>
            {
                // Because the timer stops at entry and restarts at the end, ticks never overlap,
                // and the next pass comes 60 s after this one finishes, even when a pass is slow.
                timer.Stop();

                try
                {

                    //如果进程内存超标
                    if (System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64 / 1024 / 1024 > 3524)
                    {
                        var PrivateMemorySize64 =
                            System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64;
                        //对于龄比较大的延迟回收的对像
                        var generation = GC.GetGeneration(UdpDataBuffer.Create()._waitProcessEntities);
                        var stoptime = Stopwatch(() => { GC.Collect(generation, GCCollectionMode.Forced); });
                        Console.WriteLine(
                            string.Format(
                                "************指定回收第{0}代对像,消耗时间{1}毫秒,回收前内存{2}M,回收后内存{3}M",
                                generation, stoptime, PrivateMemorySize64/1024/1024,
                                System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64/1024/
                                1024));
                    }

                    // A connection attempt is made on every tick; a failure is logged as a warning
                    // and the timer is still restarted.
                    SyncPointManager.Instance.StartClientConnections();
                }
                catch (Exception exception)
                {
                    LogProvider.Create().Write(EventType.Warning,
                        "联接数据同步节点失败 " + exception);
                }

                timer.Start();
            };
            timer.Start();


        }

        /// <summary>
        /// Runs the action synchronously on the calling thread and returns the elapsed time in
        /// whole milliseconds.
        /// </summary>
        public long Stopwatch(Action method)
        {
            var stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Restart();
            method();
            stopwatch.Stop();
            return stopwatch.ElapsedMilliseconds;
        }

        public void Dispose()
        {

        }
    }
}
