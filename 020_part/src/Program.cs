/*
 * Runs a console load test: it starts a TCP listener on port 60000 that prints the received byte
 * rate, starts a simulated data generator, then loops on console input. An integer sets the
 * generator's speed, "gen" builds value checkers for the first protocol configuration, and "clear"
 * forces a garbage collection. 表达士Parse turns each configured variable's value-range expression
 * into C# source from a template. It compiles that source at runtime through CSharpExe and
 * collects the resulting IProtocolRange objects by variable name. Its constructor sets the
 * compiler's assembly references, which must be in place before any code is compiled.
 */
using TorsaLin.Forward;
using TorsaLin.Forward.Core;
using TorsaLin.Forward.DBEntity;
using TorsaLin.Utilities.BaseSocket;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.CodeDom.Compiler;
using torsaLin.Logs;
using TorsaLin.Forward.Caching;

namespace 命令行测试
{
    class Program
    {
        static void Main(string[] args)
        {
            var titlesrc = "通用转发平台-命令行性能测试..";
            Console.Title = titlesrc;
            // Server only registers the listener and its handlers and then returns; the endless
            // loop below keeps the process running.
            Server();

            var bcm = new  单元测试.模拟Incom数据实体类()  ;
            bcm.命令行测试() ;
            // Each line is tested against all three commands in turn, and the loop has no exit.
            while (true)
            {
                var readl = Console.ReadLine();
                int speednum = 0;
                // Input that is not an integer fails TryParse and leaves the generation speed
                // unchanged.
                if (int.TryParse(readl, out speednum))
                {
                    Console.Title = titlesrc + "设置速度为:" + speednum;
                    bcm.GenerateSpeed = speednum;
                    Console.WriteLine("创建速度设置为:{0}", speednum);
                }

                if (readl == "gen")
                {
                    var pp = new 表达士Parse();
                    // Only the first entry of ProtocolConfigList is compiled here.
                    var r = pp.GenerationProtocolValueChecker(
                         ConfigCaching.Instance.ProtocolConfigList.FirstOrDefault());
                    var v = r.ToArray();
                }
                if (readl == "clear")
                {
                    GC.Collect();
                    Console.WriteLine("内存回收");
                }
            }
        }

        public static void Server()
        {
            // The counter's callback prints PerformanceValue with two decimals as bytes per
            // second.
            var per = new PerfmonInfo(20) { Name = "接收记数", PerfmonAction = n =>
                {
                    Console.WriteLine("       接收字节速度{0}Byte/s",
                        n.PerformanceValue.ToString("F2"));
                } };
            per.Start();
            var server = new TCPAsyncServer();
            server.Listen(60000, null);
            // Each received buffer adds its BytesTransferred to the counter that the callback
            // reports.
            server.Handler = (n, b) =>
            {
                per.AddValue(n.BytesTransferred);
            };
            server.OnAccepted += server_OnAccepted;
            server.OnClientClosed += server_OnClientClosed;

        }

        static void server_OnClientClosed(object sender, TorsaLin.Utilities.BaseSocket.TCPAsyncServerCloseConnEventArgs e)
        {
            Console.WriteLine("断开" + e.ClosedEndPoint);
        }

        static void server_OnAccepted(object sender, SocketAsyncEventArgs e)
        {
            Console.WriteLine("接入" + e.AcceptSocket.RemoteEndPoint);
        }
    }

    class 表达士Parse
    {
        /// <summary>
        /// This instance is replaced with a new one whenever a compilation fails.
        /// </summary>
        CSharpExe cs = new CSharpExe();
        public 表达士Parse()
        {
            初始化生成器();
        }
        /// <summary>
        /// 初始化生成器
        /// </summary>
        public void 初始化生成器()
        {

            // The default references are cleared and replaced by every assembly this program
            // references. Assemblies from the GAC are added as their name plus ".dll", and the
            // rest as their quoted full file path.
            cs.CompilerCparmae.ReferencedAssemblies.Clear();
            var 结果类型 = GetType();
            var 集合 = 结果类型.Assembly.GetReferencedAssemblies();
            var v = 集合.Select(an => new { an, ass = Assembly.Load(an) }).
                Select(b => b.ass.GlobalAssemblyCache ? b.an.Name + ".dll" : "\"" + b.ass.Location + "\"");
            cs.CompilerCparmae.ReferencedAssemblies.AddRange(v.ToArray());
        }
        /// <summary>
        /// The placeholders are ##Name##, ##MD5##, ##值表达式字符串## and ##值处理动态表达式##, and the class name
        /// is the variable name followed by the MD5 text. The generated lines reassign n, which
        /// starts as dbcval converted to double, and the final n is returned as a decimal.
        /// </summary>
        public string codeTemplate = @"

public class ##Name####MD5## : TorsaLin.Forward.IProtocolRange
    {

        #region 接口项
        /// <summary>
        /// 数据接口
        /// </summary>
        public string codeString { get; set; }

        /// <summary>
        /// 检查DBC数据值有效性并且 获取一个数值
        /// </summary>
        /// <param name=""entity"">扩展数据实体</param>
        /// <param name=""n"">当前DBC数据值</param>
        /// <returns>返回处理后的DBC数据值</returns>
        public decimal CheckGetValue(TorsaLin.Forward.BaseExchangeProtocolEntity entity, decimal dbcval)
        {
            //1.解析表达式以;分开
            //2.按;数组顺序生成代码
            #region 动态表达式
            double n = (double)dbcval;
            ##值处理动态表达式## 
  
            #endregion
            decimal result = (decimal)n;
            return result;
        }



         

        /// <summary>
        /// 值表达式字符串
        /// </summary>
        public string ValueRange
        {
            get { return ""##值表达式字符串##""; }
        }

        public string Md5
        {
            get
            {
                return ""##MD5##"";
            }
        }

        public string Name
        {
            get { return ""##Name##""; }
        }




        #endregion

    }";

        /// <summary>
        /// 动态生成表达式
        /// </summary>
        /// <param name="conf"></param>
        /// <returns></returns>
        public ConcurrentDictionary<string, IProtocolRange> GenerationProtocolValueChecker(ProtocolConfigureEntity conf)
        {
            //帮定协议
            ConcurrentDictionary<string, IProtocolRange> dic = new ConcurrentDictionary<string, IProtocolRange>();
            //这个配置列明
            var vardic = conf.VarTableList.ToDictionary(p => p.VARIABLENAME);
            // Starts with a shared using header, and each generated class is appended after it.
            List<string> codelist = new List<string>() {
            @"
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TorsaLin.Forward;
"
};
            // md5 stays empty for every variable, so each class is named after its variable alone
            // and its Md5 property returns an empty string.
            string md5 = string.Empty; ;
            //循环遍历动数据编写者 
            foreach (var p in conf.VarTableList)
            {
                var codetxt = codeTemplate;
                var name = p.VARIABLENAME;
                var range = p.VALUERANGE;
                // With no range, the method body gets no statements and CheckGetValue returns
                // dbcval after a round trip through double.
                if (string.IsNullOrEmpty(range))
                {
                    range = string.Empty;
                }
                else
                {
                    // A range containing "<list>", in any letter case, is skipped entirely: no
                    // class is compiled, no dictionary entry is made and nothing is added to
                    // codelist.
                    if (range.ToLower().IndexOf("<list>") != -1)
                    {
                        LogProvider.Create().Write(EventType.Warning,
                          "遇到<list>已经跳过 ---生成动态数据:MD5值:" + md5 + "列名:" + name + " ");
                        continue;
                    }

                    // For example, "n-40;(n<-40||n>210)?0xFF:n" becomes "n=n-40;" and
                    // "n=(n<-40||n>210)?0xFF:n;", joined by a newline and indentation. Empty
                    // pieces, such as the one after a trailing ';', are dropped.
                    var vs = range.Split(';');
                    var rt = new List<string>();
                    foreach (var val in vs)
                    {
                        if (!string.IsNullOrEmpty(val))
                        {
                            rt.Add("n=" + val + ";");
                        }
                    }
                    range = string.Join("\r\n            ", rt);
                }

                // The ValueRange property gets the original VALUERANGE text, while the method body
                // gets the rewritten statements.
                codetxt = codetxt.Replace(@"##值表达式字符串##", p.VALUERANGE);
                codetxt = codetxt.Replace(@"##MD5##", md5);
                codetxt = codetxt.Replace(@"##Name##", name);
                codetxt = codetxt.Replace(@"##值处理动态表达式##", range);

                // Each variable is compiled on its own, so a bad expression loses only that
                // variable.
                CompilerResults compiledResult = cs.RunCode(codetxt);
                //编译如果有错误
                if (compiledResult.Errors.HasErrors)
                {
                    var err = String.Join("\r\n", compiledResult.Errors.Cast<CompilerError>().
                        Select(bb => bb.ToString()).ToArray());
                    LogProvider.Create().Write(EventType.Error,
                        "生成动态数据列名:" + name + " MD5值:" + md5 + "\r\n" + err + " \r\n 代码如下:" + codetxt);

                    // After a failure, the old provider is stopped and a fresh CSharpExe is built
                    // with the same reference list, so the following variables compile against the
                    // same assemblies.
                    cs.StopCodeProvider();
                    var oldparam = cs.CompilerCparmae.ReferencedAssemblies;
                    cs = new CSharpExe();
                    cs.CompilerCparmae.ReferencedAssemblies.AddRange(oldparam.Cast<string>().ToArray());
                }
                else
                {
                    // The first type in the compiled assembly that implements IProtocolRange,
                    // matched by the interface's full name, is used.
                    var myclass = compiledResult.CompiledAssembly.GetTypes().
                                  FirstOrDefault(p1 => p1.GetInterface(typeof(TorsaLin.Forward.IProtocolRange).FullName) != null);
                    if (myclass != null)
                    {
                        var obj = Activator.CreateInstance(myclass) as TorsaLin.Forward.IProtocolRange;
                        if (obj != null)
                        {
                            //赋值代理对像
                            //动态赋值
                            obj.codeString = codetxt;
                            // Names are unique at this point because the ToDictionary call above
                            // throws on a duplicate VARIABLENAME before anything is compiled.
                            dic.TryAdd(name, obj);
                            LogProvider.Create().Write(EventType.Information,
                                "生成动态数据:MD5值:" + md5 + "列名:" + name + " ");
                        }
                        else
                        {
                            LogProvider.Create().Write(EventType.Error,
                               "生成动态数据:MD5值:" + md5 + "列名:" + name + " 生成失败,没能正常创建  IProtocolRange 对像 请检查输入");
                        }
                    }
                    else
                    {
                        LogProvider.Create().Write(EventType.Error,
                            "生成动态数据:MD5值:" + md5 + "列名:" + name + " 生成失败请检查输入");
                    }
                }

                // Source is kept for every variable that was not skipped, whether or not it
                // compiled.
                codelist.Add(codetxt);
            }
            var finalcode = String.Join("\r\n", codelist);
            // Only checkers that compiled and were instantiated are returned; variables that
            // failed appear only in the log.
            return dic;
        }

    }
}
