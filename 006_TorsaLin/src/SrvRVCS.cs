/*
 * Runs a communication server either as a Windows service or, when interactive or under Mono
 * outside mono-service, as a console program. Main first starts a background console stream server
 * that forwards remote command strings to DoCmd. It then picks a mode from the arguments: none
 * runs the server, "/i" or "-i" installs it, and "/u" or "-u" uninstalls it. Both run modes reach
 * StartWork, which registers plugin assemblies, runs initialization and only then starts the
 * socket layer. Typed and remote commands share DoCmd, which matches the text before a colon
 * against the registered command descriptions.
 */
using TorsaLin.Core;
using TorsaLin.Logic.Process.Translation;
using TorsaLin.Protocol.Manager;
using TorsaLin.Protocol.Methods;
using torsaLin.Logs;
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace TorsaLin
{
    public partial class SrvRVCS : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;
        public SrvRVCS()
        {
            InitializeComponent();
        }

        /// <summary>
        /// In service mode this runs when the service starts, so an exception from StartWork makes
        /// the service fail to start.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            StartWork();
        }


        protected override void OnStop()
        {
            // Sockets are stopped before online terminals are cleared. An exception from DeleteAll
            // is swallowed, so shutdown still reaches the log line and the 40-second wait.
            SocketFactory.CreateInstance().Stop();
            //更新所有连线终端到离线
            try
            {
                OnlineTerminalManager.Instance.DeleteAll();
            }
            catch { };
            Console.WriteLine("1分钟后自动关闭...torsalin");
            LogProvider.Create().Write(EventType.Information, "关闭incom...");
            Thread.Sleep(40000);
        }

        internal void StartWork()
        {
          
            // All three assemblies are added to BaseAssembly before InitFullDic is called, so they
            // are already present when it runs.
            PluginRefrectionManager.Instance.BaseAssembly.Add(typeof(TerminalStatusTranslation).Assembly);
            PluginRefrectionManager.Instance.BaseAssembly.Add(typeof(ParamemterQueryEntityF12Method).Assembly);
            PluginRefrectionManager.Instance.BaseAssembly.Add(typeof(TorsaLin.API.Protocols.Parses.Authentication).Assembly);//c-port 的 TcpDataBuffer 从这里取 ITcpParse
            PluginRefrectionManager.Instance.InitFullDic();

            // A false result from Init logs an error and throws, so SocketFactory is never started
            // after a failed initialization. In console mode this runs on its own thread, where
            // the unhandled exception ends the process.
            bool blnResult = new Init().Dowork();
            if (!blnResult)
            {
                LogProvider.Create().Write(EventType.Error, "初始化失败，服务启动失败。");
                throw new Exception("服务初始化失败");
            }
           
            SocketFactory.CreateInstance().Start();
            if (Environment.UserInteractive)
                LogProvider.Create().Write(EventType.Information, "服务启动完成.");

        }

        #region MyRegion



        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.ServiceName = "torsaLin";
        }

        #endregion  
        #endregion
    }  

    static class Program
    {
        static void Main(string[] args)
        {
            ExtensionCommands cmds = new ExtensionCommands();
            cmds.InitCmds();
            // This task is started whatever the arguments are, including for install and
            // uninstall. Any exception from starting the stream server or registering the handler
            // is swallowed, so the server runs without it.
            Task.Factory.StartNew(() => {
                    
                
                Thread.Sleep(200);
                try
                {
                    ConsoleHelper.StartConsoleStreamServer(TorsaLin.Utilities.CoreConfig.Create().OptionConfig.WebSocketLogPort,
                      TorsaLin.Utilities.CoreConfig.Create().OptionConfig.TcpLogPort);
                    // Remote input goes through the same DoCmd as console input, except the exact
                    // text "close", which is only reported and never executed.
                    Action<string> action = (s) =>
                    {
                        if (s != "close")
                        {
                            DoCmd(s, cmds);
                        }
                        else
                        {
                            Console.WriteLine("close 末执行....不能远程关闭incom程序..");
                        }
                    };
                    ConsoleHelper.SetReceiveCommandHandler(action);
                }
                catch{}
            });

            // With no arguments the server runs. With arguments, only the first one is read, and
            // it is lowercased, so "/I" and "-U" also match.
            if (args.Length == 0)
            {
                try
                {
                    SrvRVCS rvcs = new SrvRVCS();
                    // Mono 下 UserInteractive 总为 false：不在 mono-service 中运行时也走控制台
                    if (Environment.UserInteractive || (Type.GetType("Mono.Runtime") != null && !Environment.CommandLine.Contains("mono-service")))
                    {
                        try
                        {
                            ControlWindowsStatus.NoUsingWindowsClose();
                        }
                        catch
                        {
                    
                        }

                        Console.Title = @"车辆远程管理通信服务器系统 V4.2.0.47";
                        // StartWork runs on its own thread so that this thread can keep reading
                        // console lines and passing each one to DoCmd.
                        Thread thread = new Thread(rvcs.StartWork);
                        thread.Start();
                        while (true)
                        {
                            string s = Console.ReadLine();
                            // ReadLine returns null once standard input is closed. The thread then
                            // sleeps forever instead of looping on null.
                            if (s == null)
                            {
                                Thread.Sleep(Timeout.Infinite);
                            }
                            DoCmd(s, cmds);
                        }
                    }
                    // This is reached only in service mode, and Run blocks until the service
                    // stops.
                    ServiceBase[] ServicesToRun = new ServiceBase[] { 
                                    rvcs
                                };
                    ServiceBase.Run(ServicesToRun);
                    Environment.Exit(0);//服务停止后结束进程（各工作线程是前台线程）
                }
                catch (Exception ex)
                {
                    // ReadLine keeps the console open so the logged error can be read.
                    LogProvider.Create().Write(EventType.Error, ex);
                    Console.ReadLine();
                }
            }
            else
            {

                // Any other argument falls to default and does nothing, so Main returns without
                // running the server.
                string parameter = args[0].ToLower();
                switch (parameter)
                {
                    case "/i":
                    case "-i":
                       
                            try
                            {
                                String[] commandLineOptions = new String[] { };
                                String assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                                System.Configuration.Install.TransactedInstaller transactedInstaller =
                                    new System.Configuration.Install.TransactedInstaller();
                                System.Configuration.Install.AssemblyInstaller assemblyInstaller =
                                    new System.Configuration.Install.AssemblyInstaller(assemblyPath, commandLineOptions);
                                transactedInstaller.Installers.Add(assemblyInstaller);
                                // Installation runs as a transaction over this executable's own
                                // installers. Any failure is only printed.
                                transactedInstaller.Install(new System.Collections.Hashtable());
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                        
                        break;
                    case "-u":
                    case "/u":
                        
                            try
                            {
                                String[] commandLineOptions = new String[] { };
                                String assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                                System.Configuration.Install.TransactedInstaller transactedInstaller =
                                    new System.Configuration.Install.TransactedInstaller();
                                System.Configuration.Install.AssemblyInstaller assemblyInstaller =
                                    new System.Configuration.Install.AssemblyInstaller(assemblyPath, commandLineOptions);
                                transactedInstaller.Installers.Add(assemblyInstaller);
                                transactedInstaller.Uninstall(null);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                        
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs one matching extension command, or prints every registered command when none
        /// matches.
        /// </summary>
        public static void DoCmd(string a, ExtensionCommands cmds)
        {

            string key = a;
            // The key is the text before the first colon only if something follows the colon. For
            // example, "set:5" gives key "set" (index 3, and length 5 > 4), while "set:" stays
            // "set:" and "list" stays "list".
            int index = a.IndexOf(":");
            if (index != -1 && a.Length > index + 1)
            {
                key = a.Substring(0, index);
            }
            DescriptionAttribute descriptionAttribute;
            // The lookup is rebuilt on every call and keyed by each attribute's Description.
            // ToDictionary throws if two commands share a description, and because the key is
            // lowercased, only lowercase descriptions can ever match.
            cmds.CommandMethods.Keys.ToDictionary(p => p.Description).TryGetValue(key.ToLower(), out descriptionAttribute);
            Action<string> action;
            if (descriptionAttribute != null && cmds.CommandMethods.TryGetValue(descriptionAttribute, out action))
            {
                if (action != null)
                {
                    try
                    {
                        // The handler receives the whole input, including the colon and any
                        // arguments, not just the key.
                        action(a);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("执行扩展指令:{0}时出现异常.{1}", descriptionAttribute.Description + ";" + descriptionAttribute.Remark, ex);
                    }

                }
            }
            else
            {
                // Unknown input ends up here and prints each command's description and remark as
                // help.
                Console.WriteLine("执行扩展指令列表");
                foreach (var item in cmds.CommandMethods)
                {
                    Console.WriteLine("指令:{0},{1}", item.Key.Description, item.Key.Remark);
                }
            }
        }
    }
}
