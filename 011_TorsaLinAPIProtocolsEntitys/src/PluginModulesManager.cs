/*
 * Registry of the API protocol parses: finds the ITcpParse types in the base assemblies, creates
 * one of each and keys them by MSGSEQ, the higher Ver winning (a tie goes to the later one), the
 * way TorsaLin.Protocol.Manager.PluginRefrectionManager keys its ITcpParse dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols
{
    /// <summary>
    /// One shared instance is created with the class, so every caller reaches the same assembly
    /// list and dictionary through Instance.
    /// </summary>
    public class PluginModulesManager
    {
        /// <summary>
        /// 静态的单一的对象
        /// </summary>
        private static PluginModulesManager instance = new PluginModulesManager();
        /// <summary>
        /// 安全的构造只读属性
        /// </summary>
        public static PluginModulesManager Instance
        {
            get { return PluginModulesManager.instance; }
        }

        /// <summary>
        /// Assemblies must be added here before the dictionary is first read, because that first
        /// read scans this list.
        /// </summary>
        private List<Assembly> baseAssembly = new List<Assembly>();
        /// <summary>
        /// 加载基础程序集合
        /// </summary>
        public List<Assembly> BaseAssembly
        {
            get { return this.baseAssembly; }
        }

        private Dictionary<ushort, ITcpParse> tcpParseDictionary;
        /// <summary>
        /// [MSGSEQ] -> ITcpParse
        /// </summary>
        public Dictionary<ushort, ITcpParse> TcpParseDictionary
        {
            get
            {
                // Only a null dictionary triggers the scan. An empty dictionary built from an
                // empty list stays, so assemblies added later are picked up only by calling
                // InitFullDic again.
                if (tcpParseDictionary == null)
                {
                    InitFullDic();
                }
                return tcpParseDictionary;
            }
        }

        /// <summary>
        /// 初始化解析方法列表,再次调用时把新加入的程序集合并进来
        /// </summary>
        public void InitFullDic()
        {
            List<ITcpParse> lisTcpParse = new List<ITcpParse>();
            Func<Type, bool> isGetITcpParse = p => p.GetInterface(typeof(ITcpParse).FullName) != null;

            foreach (Assembly item in this.BaseAssembly)
            {
                try
                {
                    // A ReflectionTypeLoadException from GetTypes skips that whole assembly and is
                    // logged as a warning. Other exceptions leave the method, such as Activator
                    // failing on a type with no parameterless constructor.
                    foreach (Type t in item.GetTypes().Where(isGetITcpParse))
                    {
                        lisTcpParse.Add((ITcpParse)Activator.CreateInstance(t));
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, "PluginModulesManager,加载接口 ITcpParse 异常,估计可能的原因是,接口进行了修改旧版本不支持新增加的扩展或者方法.\r\n 如果确认新的扩展已经支持最新接口,则忽略此消息\r\n" + ex);
                }
            }

            // Reusing the existing dictionary makes a repeat call merge into it, so entries from
            // earlier assemblies stay.
            Dictionary<ushort, ITcpParse> dic = this.tcpParseDictionary ?? new Dictionary<ushort, ITcpParse>();
            lock (dic)
            {
                ITcpParse tmpFN;
                foreach (ITcpParse tmpMethod in lisTcpParse)
                {
                    dic.TryGetValue(tmpMethod.MSGSEQ, out tmpFN);
                    // An equal or higher Ver replaces the entry. With two parses for 0x0701 at Ver
                    // 1 and Ver 2, Ver 2 is kept in either order, and a repeat scan swaps in fresh
                    // instances of equal Ver.
                    if (tmpFN == null || tmpMethod.Ver >= tmpFN.Ver)
                    {
                        dic[tmpMethod.MSGSEQ] = tmpMethod;
                    }
                }
            }
            this.tcpParseDictionary = dic;
        }

        public ITcpParse GetTcpParse(ushort MSGSEQ)
        {
            ITcpParse m;
            // TryGetValue leaves m null when MSGSEQ has no parse, so callers get null instead of
            // an exception.
            this.TcpParseDictionary.TryGetValue(MSGSEQ, out m);
            return m;
        }

        public ITcpParse GetParse(ushort MSGSEQ)
        {
            return GetTcpParse(MSGSEQ);
        }
    }
}
