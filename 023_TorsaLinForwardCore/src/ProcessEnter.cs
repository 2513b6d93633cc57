/*
 * Starts and wires the forwarding service: an inbound access processor, the configuration cache,
 * protocol plugins loaded from files, one forward process per access entry, and rate counters that
 * report to console and trace. StartInAccess must run before StartTargetForward, which throws
 * otherwise. StartTargetForward reads the access and protocol lists held by ConfigCaching, which
 * StartLoadDbCaching starts. A 20-second master counter resets every attached counter on its tick
 * and prints a queue summary, while each attached counter prints its own named rate.
 */
using TorsaLin.Forward.DBEntity;
using System;
using System.Linq;
using System.Net;
using System.Diagnostics;
using System.Collections.Generic;
using torsaLin.Logs;
using System.Threading.Tasks;

namespace TorsaLin.Forward.Core
{
    /// <summary>
    /// 进程入口类
    /// </summary>
    public partial class ProcessEnter
    {


        /// <summary>
        /// 获取进线处理器
        /// </summary>
        public InAccessProcess TorsalinAccess
        {
            get
            {
                return torsalinAccess;
            }
            protected set
            {
                torsalinAccess = value;
            }
        }
        /// <summary>
        /// 开始应答奶路
        /// </summary>
        public void StartInAccess()
        {
            // The inbound processor's answer and access counters are attached to the master
            // counter, so they are reset on its 20-second tick rather than by timers of their own.
            TorsalinAccess = new InAccessProcess();
            TorsalinAccess.Start();
            PerfmonInfo.PerfmonAction = ActionPerfmon;
            PerfmonInfo.AppendPerfmonInfo(TorsalinAccess.PerfmonInfoAnswer);
            PerfmonInfo.AppendPerfmonInfo(TorsalinAccess.PerfmonInfoinAccess);

            TorsalinAccess.PerfmonInfoAnswer.PerfmonAction =
                TorsalinAccess.PerfmonInfoinAccess.PerfmonAction =
                ActionPerfmonInfo;

            // The master timer is started on a pool task, so this method returns without waiting
            // for it.
            Task.Factory.StartNew(() => { this.PerfmonInfo.Start(); });
        }

        /// <summary>
        /// 开始加载数据中心
        /// </summary>
        public void StartLoadDbCaching()
        {
            Caching.ConfigCaching.Instance.Start();
        }

        /// <summary>
        /// 开始转发功能
        /// </summary>
        public void StartTargetForward()
        {
            // Forward processes are added to the inbound processor's target list, so that
            // processor has to exist first.
            if (TorsalinAccess == null)
            {
                throw new NullReferenceException("请先调用 StartInAccess方法");
            }

            var plugins = LoadPlugin();

            var ListAcc = Caching.ConfigCaching.Instance.AccessinformationList;
            foreach (var item in ListAcc)
            {
                // An entry whose PROTOCOLID matches no protocol configuration gives null here,
                // which CreateForwardProcess0x00 dereferences.
                var curPortocol = Caching.ConfigCaching.Instance.ProtocolConfigList.FirstOrDefault(p => p.PROTOCOLID == item.PROTOCOLID);
                ForwardProcess process = null;
                // A missing ACCESSTYPE counts as 0x00, and the value picks the factory, so 16
                // selects 0x10; any other value throws and stops setup of the remaining entries.
                switch (item.ACCESSTYPE.HasValue ? (int)item.ACCESSTYPE.Value : 0x00)
                {
                    case 0x00:
                        process = CreateForwardProcess0x00(item, curPortocol, plugins);
                        break;
                    case 0x01:
                        process = CreateForwardProcess0x01(item, curPortocol, plugins);
                        break;
                    case 0x10:
                        process = CreateForwardProcess0x10(item, curPortocol, plugins);
                        break;
                    case 0x11:
                        process = CreateForwardProcess0x11(item, curPortocol, plugins);
                        break;
                    default:
                        throw new NotSupportedException();

                }
                // Both forward counters of each process are reset on the master tick and print
                // their named rate.
                PerfmonInfo.AppendPerfmonInfo(process.PerfmonInfoForwardData);
                PerfmonInfo.AppendPerfmonInfo(process.PerfmonInfoOTAForwardData);

                process.PerfmonInfoForwardData.PerfmonAction = process.PerfmonInfoOTAForwardData.PerfmonAction = ActionPerfmonInfo;
            }
        }

        protected ForwardProcess CreateForwardProcess0x00(Accessinformation item, ProtocolConfigureEntity curPortocol, Dictionary<string, IForwardProtocolPlugin> plugins)
        {



            int dbc = 0;
            IPEndPoint endPoint = null;
            // An endpoint is built only when a port is set; HOSTNAME must then be a literal IP
            // address, because IPAddress.Parse does no name lookup and throws on other text.
            if (item.HOSTPORT.HasValue) { endPoint = new IPEndPoint(IPAddress.Parse(item.HOSTNAME), (int)item.HOSTPORT.Value); }
            var ver = curPortocol.VER.HasValue ? (double)curPortocol.VER.Value : 0;
            var process = new ForwardProcess()
            {
                ProtocolPluginVer = ver,
                TargetName = curPortocol.PROTOCOLNAME,
                Parameter = new Dictionary<string, object>() {
                    {"uid",item.ACCESSUSER },
                    {"pwd",item.ACCESSUSERPASSWD },
                    {"accessinfo",item }
            }
            };
            // The target database type comes from the plugin for this PROTOCOLMODE, which must
            // implement IForwardTarget; without a loaded plugin it stays 0.
            if (plugins.ContainsKey(curPortocol.PROTOCOLMODE))
            {
                dbc = ((IForwardTarget)plugins[curPortocol.PROTOCOLMODE]).TargetDBType;
            }
            process.Start(dbc, endPoint);
            // If Start left no parser, the loaded plugin is used. LoadPlugin keeps one instance
            // per PROTOCOLMODE, so processes of one mode that reach this branch share it, and its
            // TargetNodeSend holds the Parameter of the last one. A mode with no loaded plugin
            // throws KeyNotFoundException here.
            if (process.Parses == null)
            {
                process.Parses = plugins[curPortocol.PROTOCOLMODE];
                process.Parses.TargetNodeSend.Parameter = process.Parameter;
            }

            // Value checkers are compiled anew for each access entry, even when several entries
            // share a protocol.
            process.Parses.DbcValueCheckerParse = CheckerPaser.Instance.GenerationProtocolValueChecker(curPortocol);
            process.Parses.ProtocolSerial = curPortocol.SERIAL.HasValue ? (long)curPortocol.SERIAL.Value : 0L;

            LogProvider.Create().Write(EventType.Information, string.Format("用户:{0},目标平台:{1},描述:{2},模块信息:{3}", item.ACCESSUSER, endPoint, curPortocol.PROTOCOLNAME, "ver:" + curPortocol.VER));
            // Registers the process in the inbound processor's FowardTargets, which ActionPerfmon
            // also reads for its queue counts.
            TorsalinAccess.FowardTargets.Add(process);
            return process;
        }

        protected Dictionary<string, IForwardProtocolPlugin> LoadPlugin()
        {
            var dics = new Dictionary<string, System.Reflection.Assembly>();
            var resultPlugns = new Dictionary<string, IForwardProtocolPlugin>();

            foreach (var item in Caching.ConfigCaching.Instance.ProtocolConfigList)
            {
                // PROTOCOLMODE is a file name appended to the application base directory;
                // configurations whose file is missing get no plugin.
                var pluginPath = AppDomain.CurrentDomain.BaseDirectory + item.PROTOCOLMODE;
                if (System.IO.File.Exists(pluginPath))
                {
                    if (!dics.ContainsKey(item.PROTOCOLMODE))
                    {
                        // The assembly is loaded from bytes read into memory, so the file is not
                        // held open. Each PROTOCOLMODE is loaded once, even when several
                        // configurations name it.
                        var ass = System.Reflection.Assembly.Load(System.IO.File.ReadAllBytes(pluginPath));
                        dics.Add(item.PROTOCOLMODE, ass);
                        // The first type implementing IForwardProtocolPlugin is instantiated; if
                        // the assembly has none, ss is null and CreateInstance throws.
                        var ss = ass.GetTypes().FirstOrDefault(p => p.GetInterface(typeof(IForwardProtocolPlugin).FullName) != null);
                        resultPlugns.Add(item.PROTOCOLMODE, (IForwardProtocolPlugin)Activator.CreateInstance(ss));
                    }
                }
            }
            foreach (var item in dics)
            {
                // Each loaded assembly is added to the shared plugin registry before InitFullDic
                // is called.
                ForwardProtocolPlugins.PluginsInstance.BaseAssembly.Add(item.Value);
            }
            ForwardProtocolPlugins.PluginsInstance.InitFullDic();
            return resultPlugns;
        }

        private InAccessProcess torsalinAccess = null;

        /// <summary>
        /// Master counter ticking every 20 seconds; StartInAccess sets its action to ActionPerfmon.
        /// </summary>
        internal PerfmonInfo PerfmonInfo = new PerfmonInfo(20) { Name = string.Empty };

        /// <summary>
        /// 统计动作
        /// </summary>
        protected void ActionPerfmon(PerfmonInfo info)
        {
            // The summary line shows the inbound rate to two decimals, the answer pool size,
            // frames waiting to be parsed and the answer queue size. It then lists each forward
            // target's database type with its internal and third-party queue counts.
            var strR = string.Format("接收:{0},接收回应池{1},接收待处理{2},接收回应:{3},{4}",
                TorsalinAccess.PerfmonInfoinAccess.PerformanceValue.ToString("F2"), 
                TorsalinAccess.AnswerPoolCount, 
                TorsalinAccess.InAccessSourcQueue.WaitParseCount,
                TorsalinAccess.answersQueue.QueueCount,
                string.Join(",", TorsalinAccess.FowardTargets.Select(p => p.TargetDBType + "内部:" + p.ForwardDataQueue.Count + "第三方待发送:" + p.OTAForwardQueue.Count)));
            Console.WriteLine(strR);
            Trace.WriteLine(strR);
        }

        protected void ActionPerfmonInfo(PerfmonInfo info)
        {
            // Unnamed counters print nothing; a counter named X with rate 12.345 prints "X 12.35/s
            // ".
            if (!string.IsNullOrEmpty(info.Name))
            {
                var strmo = string.Format("{0} {1}/s ", info.Name, info.PerformanceValue.ToString("F2"));
                Console.WriteLine(strmo);
                Trace.WriteLine(strmo);
            }
        }

        /// <summary>
        /// 推送数据到进线
        /// </summary>
        public void ManualPlush(TorsaLinProtocolAppendInfo ent)
        {
            // Passes the frame to the inbound processor's ReceiveFrame; StartInAccess must have
            // run first, or TorsalinAccess is null.
            TorsalinAccess.ReceiveFrame(ent);
        }
    }
}
