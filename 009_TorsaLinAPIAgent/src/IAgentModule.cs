using System;

namespace TorsaLin.API.Agent
{
    /// <summary>
    /// 代理模块接口
    /// </summary>
    public interface IAgentModule
    {
        /// <summary>
        /// 指定的代理模块的版本号
        /// </summary>
        int Ver { get; }

        /// <summary>
        /// 简介
        /// </summary>
        string Summary { get; }

        /// <summary>
        /// 模块完整名称
        /// </summary>
        string ModuleName { get; }
        /// <summary>
        /// SDKC指定的代理的模块版本 和 执行模块使用的SDKC 方法版本相同
        /// </summary>
        string SDKMethodName { get; }


        /// <summary>
        /// 执行类型
        /// </summary>
        Type AgentConditionType { get; }
        /// <summary>
        /// 执行返回的类型
        /// </summary>
        Type ResultResultType { get; }
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="agentCondition"></param>
        /// <returns></returns>
        IAgentExecuteResult ExecuteProcess(IAgentCondition agentCondition, Action<int, int, string, IAgentCondition> callBack, Action<string, IAgentCondition> executeErrorCallBack);
    }
}
