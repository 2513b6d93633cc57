namespace TorsaLin.SyncStatus
{
    public enum SyncPointType : byte
    {
        TorsaLin = 0x01,
        TorsaLinAPI,
        None = 0x00,
        /// <summary>
        /// 转发
        /// </summary>
        Forward,
        /// <summary>
        /// 808
        /// </summary>
        JTT808,
        /// <summary>
        /// 809
        /// </summary>
        JTT809,
        /// <summary>
        /// 监管系统
        /// </summary>
        StateControlCenter,
        /// <summary>
        /// 实时数据计算
        /// </summary>
        RealDataCalculate
    }
}
