namespace TorsaLin.API.Agent
{
    /// <summary>
    /// 代理端支持的协议(用于构速代理端)
    /// </summary>
    public interface IAgentProtocol
    {
        /// <summary>
        /// 指定消息处理的类型
        /// </summary>
        int MessageType { get; }
        /// <summary>
        /// 持久唯一ID
        /// </summary>
        string ActionID { get; }
        /// <summary>
        /// 为执行指定的模块名称
        /// </summary>
        string ModuleName { get; }
        /// <summary>
        /// 标签名称
        /// </summary>
        string TagName { get; set; }
        
    }
}
