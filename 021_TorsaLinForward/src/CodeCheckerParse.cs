/*
 * Base for parsers that turn configuration into compiled value checkers. The constructor first
 * swaps the compiler's default references for the assemblies referenced by the concrete subclass's
 * assembly. Each subclass fills the ## markers in codeTemplate, compiles the result with cs, and
 * returns the IProtocolRange instances keyed by string. The generated classes name
 * TorsaLin.Forward types, so the reference set must include the assembly that defines them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.CodeDom.Compiler;

namespace TorsaLin.Forward
{
    /// <summary>
    /// SpotTelemetery 转实时报文协议解析
    /// </summary>
    public abstract class CodeCheckerParse
    {
        /// <summary>
        /// 动态代码生成
        /// </summary>
        protected CSharpExe cs = new CSharpExe();


        /// <summary>
        /// Generated classes are named ##Name## followed by ##MD5##, and the expression statements
        /// replace the marker between the double-to-n and n-to-decimal conversions. The doubled
        /// quotes inside the verbatim string become single quotes in the emitted source.
        /// </summary>
        protected string codeTemplate =

         @"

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

    }" ;
        public CodeCheckerParse()
        {
            InitCSharpGeneration();
        }

        /// <summary>
        /// 初始化代码生成器的引用 这样动态生成部分代码才有效
        /// </summary>
        protected void InitCSharpGeneration()
        {
            // Clearing first discards the four framework references set by CSharpExe, so only the
            // derived assembly's references remain.
            cs.CompilerCparmae.ReferencedAssemblies.Clear();
            var selfReferenced = this.GetType().Assembly.GetReferencedAssemblies();

            // Each reference is loaded, and a load failure throws out of the constructor. GAC
            // assemblies are passed by simple file name, and all others by their quoted full
            // location.
            var assList = from an in selfReferenced
                          select new { an = an, ass = Assembly.Load(an) } into n
                          select n.ass.GlobalAssemblyCache ? n.an.Name + ".dll" : "\"" + n.ass.Location + "\"";

            //添加引用
            cs.CompilerCparmae.ReferencedAssemblies.AddRange(assList.ToArray());

        }
        /// <summary>
        /// 解析之前已知dbc节点信息时，建立的动态代码
        /// </summary>
        /// <param name="confitem">一个配置节信息 结构必须是{ String ,IChildNode}{ long ,IChildNode}
        /// 其中子节点IChildNode必须具有一个md5串 用以当前解析父类中parse 和类class的一致性检测
        /// </param>
        /// <returns>返回一个以当前创建接口预备代码字典</returns>
        public abstract ConcurrentDictionary<string, IProtocolRange> GenerationProtocolValueChecker(object confitem);






    }
}
