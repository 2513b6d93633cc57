using System;
using System.Collections.Generic;

namespace TorsaLin.Utilities.DataAccess
{
    /// <summary>
    /// 自动下发接口
    /// </summary>
    public interface IAutoConfigParameters
    {
        /// <summary>
        /// 载入自动下发命令列表
        /// </summary> 
        IList<IEntityObject> QueryAutoCommand(uint? terminalcode);

        /// <summary>
        /// 加载自动下发命令
        /// </summary>
        /// <param name="lasttime"></param>
        /// <returns></returns>
        IList<IEntityObject> QueryAutoCommand(DateTime? lasttime = null);

        /// <summary>
        /// 移除自动下发命令
        /// </summary>
        /// <param name="lastLoadTime">最后一次更新时间</param>
        /// <returns>添加的自动下发命令列表</returns>
        Dictionary<string, string> RemoveAutoCommand(DateTime? lastLoadTime = null);

        /// <summary>
        /// 更新自动下发命令结果
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        bool UpdateAutoCommandResult(IEntityObject entity);

        /// <summary>
        /// 自动下发命令记录日志
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        bool AutoCommandRecordLog(IEntityObject entity);


        /// <summary>
        /// 接收ECU任务解密状态设置
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool EcUdecrypedstate(IEntityObject item);

        /// <summary>
        /// 接收ECU任务文件加密状态设置
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool EcuEncryptedFileState(IEntityObject item);

        /// <summary>
        /// 接收ECU任务文件升级状态设置
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool EcuUpgradeFileState(IEntityObject item);

        /// <summary>
        /// 接收ECU任务文件升级对比结果
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool EcuUpgradeFileContrast(IEntityObject item);

        /// <summary>
        /// 接收ECU任务停止升级状态设置
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool EcuStopUpgradestate(IEntityObject item);

        /// <summary>
        /// 删除ECU升级完成文件结果接收
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool EcuDeleteUpgradeFile(IEntityObject item);

        /// <summary>
        /// 接收ECU执行升级任务结果
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool EcUupgradestate(IEntityObject item);

        /// <summary>
        /// 接收ECU回退版本任务结果
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool EcuVersionRecovery(IEntityObject item);

        /// <summary>
        /// 加载任务
        /// </summary>
        /// <returns></returns>
        List<IEntityObject> LoadEcuTask();

    }
}
