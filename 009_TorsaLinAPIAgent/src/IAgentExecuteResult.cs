namespace TorsaLin.API.Agent
{
    /// <summary>
    /// 模块计算返回的结果类型（用于构速代理）
    /// </summary>
    public interface IAgentExecuteResult
    {
        /// <summary>
        /// 指定返回的结果 和 执行信息关联的ID
        /// </summary>
        string ActionID { get; }
        /// <summary>
        /// 错误的信息
        /// </summary>
        string ErrorInfo { get; set; }
    }
}
