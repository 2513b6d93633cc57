namespace TorsaLin.SyncStatus
{
    /// <summary>
    /// 活动指令集管理接口。
    /// </summary>
    public interface ICommandsManager
    {
        /// <summary>
        /// 检查超时。
        /// </summary>
        void CheckTimeOut();
        /// <summary>
        /// 压入一条活动命令。
        /// </summary>
        /// <param name="commandEntity"></param>
        void PushCommand(TorsaLin.Utilities.CommandEntity commandEntity);
        /// <summary>
        /// 移除命令。
        /// </summary>
        /// <param name="et"></param>
        void RemoveCommand(TorsaLin.Utilities.CommandEntity et);
    }
}
