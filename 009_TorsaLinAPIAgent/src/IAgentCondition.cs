namespace TorsaLin.API.Agent
{
    /// <summary>
    ///代理模块的执行条件（用于构速代理）
    /// </summary>
    public interface IAgentCondition
    {
        /// <summary>
        /// 当前指定的  Condition 的  ActionID
        /// </summary>
        string ActionID { get; }
        
    }
}
