namespace TorsaLin.SyncStatus
{
    public enum TerminalStatusEnum
    {
        /// <summary>
        /// 终端在线并且已经登入终端。
        /// </summary>
        OnLineAndLogined = 1,
        /// <summary>
        /// 终端离线。
        /// </summary>
        OffLine = 0,
        /// <summary>
        /// 不确定。
        /// </summary>
        None = 0xFF,
    }
}
