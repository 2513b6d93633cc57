namespace TorsaLin.Utilities.Forwarding
{
    /// <summary>
    /// 相当于转发服务器
    /// </summary>
    public struct ServerUrl
    {
        /// <summary>
        /// 平台ID
        /// </summary>
        public int PlatFormID;
        /// <summary>
        /// IP地址
        /// </summary>
        public string Host;
        /// <summary>
        /// 端口
        /// </summary>
        public int Port;
    }

    /// <summary>
    /// 转发协议版本
    /// </summary>
    public enum ProtocolVersion : int
    {
        /// <summary>
        /// 2013版
        /// </summary>
        V1 = 1,
        /// <summary>
        /// 2014版
        /// </summary>
        V2 = 2
    }
}
