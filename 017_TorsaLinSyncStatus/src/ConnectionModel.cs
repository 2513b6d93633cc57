namespace TorsaLin.SyncStatus
{
    /// <summary>
    /// 连接模型。
    /// </summary>
    public enum ConnectionModel : int
    {
        None,
        /// <summary>
        /// 服务器。
        /// </summary>
        Server,
        /// <summary>
        /// 客户端。
        /// </summary>
        Client
    }
}
