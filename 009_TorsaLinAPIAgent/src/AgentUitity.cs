/*
 * Provides extension helpers for agent modules: it builds action IDs, invokes optional progress
 * and error callbacks, and copies conditions and results between types that share a full name
 * across assemblies. Each Convert overload uses reflection to create a target instance and copy
 * every public property whose name and property-type full name both match. The condition overload
 * looks for the target type in the module's assembly, and the result overload looks in the
 * assembly of a given condition. Both return the source unchanged when that assembly has no type
 * of the same full name. An abstract base class also exposes a public string list and two abstract
 * methods for subclasses to implement.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Reflection;

namespace TorsaLin.API.Agent
{
    /// <summary>
    /// 算法表达式 基类
    /// </summary>
    public abstract class AbstractFormulaBase
    {

        /// <summary>
        /// 算法表达式 数组
        /// </summary>
        public List<string> FExpressLst = new List<string>();

        /// <summary>
        /// 设置 算法表达式数组
        /// </summary>
        public abstract void LoadFormulaExpression();

        /// <summary>
        /// 开始计算
        /// </summary>
        public abstract void BeginCompute();
    }
    /// <summary>
    /// 用于代理的方法类
    /// </summary>
    public static class AgentUitity
    {
        /// <summary>
        /// A single static formatter is shared by every call, and only the result Convert uses it.
        /// </summary>
        private static BinaryFormatter formatter = new BinaryFormatter();
        /// <summary>
        /// 创建ID
        /// </summary>
        /// <param name="moduld"></param>
        /// <returns></returns>
        public static string CreateActionID(this IAgentModule moduld)
        {
            // A null module and a missing module name both throw NotSupportedException, so no ID
            // is ever built without a name.
            if (moduld == null)
            {
                throw new NotSupportedException("请传入有效的 计算模块实例");
            }
            if (string.IsNullOrEmpty(moduld.ModuleName))
            {
                throw new NotSupportedException("请指定计算 模块名称,再调用 CreateActionID 方法创建ID");
            }
            // The ID has the form "name;time;guid", and the time uses the current culture's
            // default DateTime formatting, so its text differs between machines and cultures.
            return moduld.ModuleName + ";" + DateTime.Now + ";" + Guid.NewGuid().ToString();
        }
        /// <summary>
        /// 创建ID
        /// </summary>
        /// <param name="moduld"></param>
        /// <param name="UserToKen"></param>
        /// <returns></returns>
        public static string CreateActionID(this IAgentModule moduld, string UserToKen)
        {
            // The token is appended directly after the GUID with no separator, and a null or empty
            // token leaves the plain ID.
            return moduld.CreateActionID() + (string.IsNullOrEmpty(UserToKen) ? string.Empty : UserToKen);
        }
        /// <summary>
        /// 执行  进度回调的扩展方法。(可以把进度或者其他信息返回)
        /// </summary>
        /// <param name="CallBack"></param>
        /// <param name="countProcess"></param>
        /// <param name="curProcess"></param>
        /// <param name="agent"></param>
        public static void ExecuteCallBack(this Action<int, int, string, IAgentCondition> CallBack, int countProcess, int curProcess, string summary, IAgentCondition agent)
        {
            // A null callback is silently skipped, so modules can report progress without checking
            // whether the caller supplied one.
            if (CallBack != null)
            {
                CallBack(countProcess, curProcess, summary, agent);
            }
        }
        /// <summary>
        /// 返回错误的回调方法
        /// </summary>
        /// <param name="errorCallBack"></param>
        /// <param name="errorSummary"></param>
        /// <param name="agent"></param>
        public static void ExecuteErrorCallBack(this Action<string, IAgentCondition> errorCallBack, string errorSummary, IAgentCondition agent)
        {
            if (errorCallBack != null)
            {
                errorCallBack(errorSummary, agent);
            }
        }
        /// <summary>
        /// 转换 AgentCondtion 类（将设计端类转换为SDK端类型标签）
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IAgentCondition Convert(this IAgentCondition source, IAgentModule module)
        {
            Type sourceType = source.GetType();
            // Assembly.GetType returns null when the module's assembly defines no type with this
            // full name, and in that case the original object is passed back as is.
            Type aimType = module.GetType().Assembly.GetType(sourceType.FullName);
            if (aimType == null)
                return source;

            // The target type needs a public parameterless constructor, or Activator throws.
            var t = (IAgentCondition)Activator.CreateInstance(aimType);

            PropertyInfo[] sourceTypePIS = sourceType.GetProperties();
            for (int i = 0; i < sourceTypePIS.Length; i++)
            {
                PropertyInfo _sourceTypePI = sourceTypePIS[i];
                PropertyInfo[] aimTypePIS = t.GetType().GetProperties();
                for (int j = 0; j < aimTypePIS.Length; j++)
                {
                    PropertyInfo _aimTypePI = aimTypePIS[j];
                    // Only properties whose names and type full names both match are copied, and
                    // any other target properties keep their constructor defaults. A matched
                    // property must be readable on the source and writable on the target, or
                    // reflection throws.
                    if (_sourceTypePI.Name == _aimTypePI.Name && _sourceTypePI.PropertyType.FullName == _aimTypePI.PropertyType.FullName)
                    {
                        _aimTypePI.SetValue(t, _sourceTypePI.GetValue(source, null), null);
                    }
                }
            }

            return t;
        }
        /// <summary>
        /// 转换 AgentCondtion 类为目标类 用于将 SDKC实例转换为用户自定义的实体类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static T Convert<T>(this IAgentCondition source) where T : new()
        {
            // A null source yields a new T with default values rather than null.
            var t = new T();
            if (source == null)
                return t;
            Type sourceType = source == null ? typeof(T) : source.GetType();
            PropertyInfo[] sourceTypePIS = sourceType.GetProperties();
            for (int i = 0; i < sourceTypePIS.Length; i++)
            {
                PropertyInfo _sourceTypePI = sourceTypePIS[i];
                PropertyInfo[] aimTypePIS = t.GetType().GetProperties();
                for (int j = 0; j < aimTypePIS.Length; j++)
                {
                    PropertyInfo _aimTypePI = aimTypePIS[j];
                    if (_sourceTypePI.Name == _aimTypePI.Name && _sourceTypePI.PropertyType.FullName == _aimTypePI.PropertyType.FullName)
                    {
                        _aimTypePI.SetValue(t, _sourceTypePI.GetValue(source, null), null);
                    }
                }
            }

            return t;
        }
        /// <summary>
        /// 将 结果结果类  转换为指定agent 计算类可返回的类
        /// </summary>
        /// <param name="source"></param>
        /// <param name="TagAss"></param>
        /// <returns></returns>
        public static IAgentExecuteResult Convert(this IAgentExecuteResult source, IAgentCondition TagAss)
        {
            Type sourceType = source.GetType();
            // The target type is taken from the assembly of TagAss, not from a module.
            Type aimType = TagAss.GetType().Assembly.GetType(sourceType.FullName);
            if (aimType == null)
                return source;
            IAgentExecuteResult result = (IAgentExecuteResult)Activator.CreateInstance(aimType);
            PropertyInfo[] sourceTypePIS = sourceType.GetProperties();
            for (int i = 0; i < sourceTypePIS.Length; i++)
            {
                PropertyInfo _sourceTypePI = sourceTypePIS[i];
                PropertyInfo[] aimTypePIS = result.GetType().GetProperties();
                for (int j = 0; j < aimTypePIS.Length; j++)
                {
                    PropertyInfo _aimTypePI = aimTypePIS[j];
                    if (_sourceTypePI.Name == _aimTypePI.Name && _sourceTypePI.PropertyType.FullName == _aimTypePI.PropertyType.FullName)
                    {
                        object obj = _sourceTypePI.GetValue(source, null);
                        // Values of types defined outside the source type's assembly, such as
                        // strings or framework types, are assigned directly. Values of types from
                        // that assembly are copied instead.
                        if (_sourceTypePI.PropertyType.Assembly != sourceType.Assembly)
                        {
                            _aimTypePI.SetValue(result, obj, null);
                        }
                        else
                        {
                            // The copy is a serialize and deserialize round trip through a memory
                            // stream, so each such value's type must be marked serializable, or
                            // Serialize throws.
                            MemoryStream ms = new MemoryStream();
                            formatter.Serialize(ms, obj);
                            // Rewinding to position 0 is required because Serialize leaves the
                            // stream at its end, and Deserialize would otherwise read nothing.
                            ms.Position = 0;
                            object obj1 = formatter.Deserialize(ms);
                            ms.Close();
                            ms.Dispose();
                            _aimTypePI.SetValue(result, obj1, null);
                        }

                    }
                }
            }
            return result;
        }
    }
}
