namespace TorsaLin.Forward
{
    /// <summary>
    /// 目标转发数据
    /// </summary>
    public interface IForwardTarget
    {
        /// <summary>
        /// 转发数据库rtdb 或 otadb 查看TargetDBCType枚举 
        /// </summary>
        int TargetDBType { get; }
    }
}
