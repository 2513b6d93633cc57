namespace TorsaLin.Utilities
{
    /// <summary>
    /// PIPE连接池配置
    /// </summary>
    public struct PipePool
    {

        #region 配置项
        /// <summary>
        /// 最小容量
        /// </summary>
        public int MinSize;
        /// <summary>
        /// 最大容量
        /// </summary>
        public int MaxSize;
        #endregion
    }
}
