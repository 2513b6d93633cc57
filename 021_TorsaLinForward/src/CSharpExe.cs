/*
 * Compiles C# source text into in-memory library assemblies through a single CSharpCodeProvider.
 * The constructor fills one CompilerParameters object with defaults: in memory, library target,
 * debug info and four framework references. That same object is exposed through CompilerCparmae,
 * so callers can change its references before compiling. Both RunCode overloads end in one
 * CompileAssemblyFromSource call and return its CompilerResults. StopCodeProvider disposes the
 * provider. DBCTimeAttribute only records a size.
 */
using System;
using System.CodeDom.Compiler;


namespace TorsaLin.Forward
{
    /// <summary>
    /// 动态编译C#代码
    /// </summary>
    public class CSharpExe
    {
        private Microsoft.CSharp.CSharpCodeProvider MyCSharp = new Microsoft.CSharp.CSharpCodeProvider();
        private CompilerParameters MyCparmae = new CompilerParameters();
        public CSharpExe()
        {
            MyCparmae.GenerateInMemory = true;                          //true表示在内存里编译
            MyCparmae.GenerateExecutable = false;                       //是否编译成EXE文件
            MyCparmae.IncludeDebugInformation = true;                   // 包含调式信息。
            MyCparmae.CompilerOptions = "/target:library";              //链接DLL模式

            //添加必要的外部链接库
            MyCparmae.ReferencedAssemblies.Add("System.dll");
            MyCparmae.ReferencedAssemblies.Add("System.Web.dll");
            MyCparmae.ReferencedAssemblies.Add("System.Data.dll");
            MyCparmae.ReferencedAssemblies.Add("System.Xml.dll");
        }

        /// <summary>
        /// This returns the live default parameters rather than a copy, so any change to it affects
        /// every later RunCode call that passes no parameters.
        /// </summary>
        public CompilerParameters CompilerCparmae
        {
            get { return MyCparmae; }
        }

        /// <summary>
        /// 字符串代码生成程序集
        /// </summary>
        /// <param name="codes"></param>
        /// <returns></returns>
        public CompilerResults RunCode(string[] codes, CompilerParameters compilerParameters = null)
        {
            // A null argument falls back to the shared defaults, and an explicitly passed object
            // is used as it is.
            if (compilerParameters == null)
            {
                compilerParameters = MyCparmae;
            }

            return MyCSharp.CompileAssemblyFromSource(compilerParameters, codes);
        }

        /// <summary>
        /// 字符串代码生成程序集
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public CompilerResults RunCode(string code, CompilerParameters compilerParameters = null)
        {
            // Wraps the single source string in a one-element array, so both overloads use the
            // same compile path.
            return RunCode(new string[] { code }, compilerParameters);
        }

        public void StopCodeProvider()
        {
            MyCSharp.Dispose();

        }
    }

    /// <summary>
    /// DBC 时间戳采用自定义
    /// </summary>
    public class DBCTimeAttribute : Attribute
    {
        /// <summary>
        /// If no size is given, the attribute records a size of 6.
        /// </summary>
        public DBCTimeAttribute(int size = 6)
        { Size = size; }

        public int Size { get; set; }
    }
}
