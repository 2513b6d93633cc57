/*
 * 控制台扩展指令：InitCmds 把本类中带 DescriptionAttribute 的方法收集到 CommandMethods，
 * Program.DoCmd 按指令名（"name" 或 "name:参数"）找到并执行，参数为整行输入。
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TorsaLin.Core;
using TorsaLin.Utilities;
using torsaLin.Logs;

namespace TorsaLin
{
    public class ExtensionCommands
    {
        public Dictionary<DescriptionAttribute, Action<string>> CommandMethods { get; } = new Dictionary<DescriptionAttribute, Action<string>>();

        /// <summary>
        /// Scans public and non-public instance methods of the runtime type and binds each marked
        /// one to this object. A marked method that is not void(string) makes CreateDelegate throw.
        /// An equal attribute key overwrites the earlier entry.
        /// </summary>
        public void InitCmds()
        {
            foreach (var method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var attribute = method.GetCustomAttribute<DescriptionAttribute>();
                if (attribute != null)
                    CommandMethods[attribute] = (Action<string>)Delegate.CreateDelegate(typeof(Action<string>), this, method);
            }
        }

        [Description("close", Remark = "停止服务并退出程序")]
        private void Close(string command)
        {
            LogProvider.Create().Write(EventType.Information, "关闭incom...");
            Init.CanRuning = false;
            SocketFactory.CreateInstance().Stop();
            try
            {
                OnlineTerminalManager.Instance.DeleteAll();
            }
            catch { }
            Environment.Exit(0);
        }

        [Description("debug", Remark = "开启/关闭调试模式")]
        private void Debug(string command)
        {
            // Every call flips the flag, then prints the state it now holds.
            CoreConfig.Create().IsDebug = !CoreConfig.Create().IsDebug;
            Console.WriteLine("调试模式:{0}", CoreConfig.Create().IsDebug ? "开启" : "关闭");
        }
    }
}
