/*
 * Compiles one value-range checker per protocol variable at run time.
 * GenerationProtocolValueChecker takes a protocol configuration and turns each variable's
 * VALUERANGE into C# statements. It fills those statements and the variable name into the
 * inherited codeTemplate and compiles the result with the inherited cs executor. Each compiled
 * type that implements IProtocolRange is instantiated and stored under its variable name, while
 * failed compilations are logged and leave no entry. One shared instance is exposed through
 * Instance.
 */
using torsaLin.Logs;
using TorsaLin.Forward.DBEntity;
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TorsaLin.Forward.Core
{
    /// <summary>
    /// 校验对象解析
    /// </summary>
    public class CheckerPaser : CodeCheckerParse
    {

        /// <summary>
        /// Returns the single instance made by the static field initializer, so every caller shares
        /// it and its compiler executor.
        /// </summary>
        public static CheckerPaser Instance
        {
            get
            {
                return parseDictonary;
            }
        }
        public override ConcurrentDictionary<string, IProtocolRange> GenerationProtocolValueChecker(Object confitem)
        {
            // The argument must be a ProtocolConfigureEntity; any other object gives null here,
            // and the next line then throws a NullReferenceException.
            var ent = confitem as ProtocolConfigureEntity;
            var resultdic = new ConcurrentDictionary<string, IProtocolRange>();
            // ToDictionary throws if two variables share a name or a name is null, so variable
            // names must be unique and set.
            var dics = ent.VarTableList.ToDictionary(p => p.VARIABLENAME);
            string md5 = string.Empty;

            ///生成值检查列表
            foreach (var item in ent.VarTableList)
            {
                var implCode = codeTemplate;
                var name = item.VARIABLENAME;
                var eles = item.VALUERANGE;
                if (string.IsNullOrEmpty(eles))
                {
                    eles = string.Empty;
                }
                else
                {
                    // Variables whose range contains <list>, in any letter case, get no checker
                    // and are only logged as a warning.
                    if (eles.ToLower().IndexOf("<list>") != -1)
                    {
                        LogProvider.Create().Write(EventType.Warning, "遇到<list>已经跳过 ---生成动态数据:MD5值:" + md5 + "列名:" + name + " ");
                        continue;
                    }
                    // Each non-empty part separated by ';' becomes an assignment to n; for "1;5;"
                    // the trailing empty part is dropped, giving "n=1;" and "n=5;" joined by a
                    // line break and indentation.
                    var valueF = eles.Split(';');
                    List<string> resArr = new List<string>();
                    foreach (var items in valueF)
                    {
                        if (!string.IsNullOrEmpty(items))
                        {
                            resArr.Add("n=" + items + ";");
                        }
                    }
                    eles = string.Join("\r\n            ", resArr);
                }
              
                implCode = implCode.Replace(@"##值表达式字符串##", item.VALUERANGE);
                implCode = implCode.Replace(@"##MD5##", md5);
                implCode = implCode.Replace(@"##Name##", name);
                implCode = implCode.Replace(@"##值处理动态表达式##", eles);
                var resultCode = cs.RunCode(implCode);
                if (resultCode.Errors.HasErrors)
                {
                    var strError = string.Join("\r\n", resultCode.Errors.Cast<CompilerError>().Select(p => p.ToString()));
                    LogProvider.Create().Write(EventType.Error, "生成动态数据列名:" + name + " MD5值:" + md5 + "\r\n" + strError + " \r\n 代码如下:" + implCode);
                    // After a failed compile the executor is stopped and replaced by a new one
                    // carrying the same referenced assemblies, so the remaining variables compile
                    // on a fresh instance.
                    cs.StopCodeProvider();
                    var cparmo = cs.CompilerCparmae.ReferencedAssemblies;
                    cs = new CSharpExe();
                    cs.CompilerCparmae.ReferencedAssemblies.AddRange(cparmo.Cast<String>().ToArray());
                }
                else
                {
                    // The first type in the compiled assembly that implements IProtocolRange,
                    // matched by interface full name, is taken as the checker.
                    var proInterface = resultCode.CompiledAssembly.GetTypes().FirstOrDefault(p => p.GetInterface(typeof(IProtocolRange).FullName) != null);
                    if (proInterface != null)
                    {
                        var iht = Activator.CreateInstance(proInterface) as IProtocolRange;
                        if (iht != null)
                        {
                            // The checker keeps the source it was compiled from; TryAdd leaves an
                            // existing entry for the same name untouched.
                            iht.codeString = implCode;
                            resultdic.TryAdd(name, iht);
                            LogProvider.Create().Write(EventType.Information, "生成动态数据:MD5值:" + md5 + "列名:" + name + " ");
                        }
                        else
                        {
                            LogProvider.Create().Write(EventType.Error, "生成动态数据:MD5值:" + md5 + "列名:" + name + " 生成失败,没能正常创建  IProtocolRange 对像 请检查输入");
                        }
                    }
                    else
                    {
                        LogProvider.Create().Write(EventType.Error, "生成动态数据:MD5值:" + md5 + "列名:" + name + " 生成失败请检查输入");
                    }
                }
            }
            return resultdic;

        }

        private static readonly CheckerPaser parseDictonary = new CheckerPaser();
    }
}
