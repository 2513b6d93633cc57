/*
 * Command codes a client can request from a unit, ranging from restart and lock or unlock to file
 * transfer, camera, diagnosis, CAN recording and pass-through. The values are sparse: 0x04 is
 * followed by 0x07, 0x07 by 0x0A and 0x19 by 0x1E, and DataTrigger stands apart at 0xFE. Members
 * therefore cannot be derived from one another by arithmetic.
 */
namespace TorsaLin.Utilities.Proxy
{
    /// <summary>
    /// No base type is given, so the enum is backed by an int although every value fits in a byte;
    /// a cast from any int is not range-checked.
    /// </summary>
    public enum ClientFN
    {
        /// <summary>
        /// Zero is default(ClientFN), so an unassigned command field reads as None.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// 重启梅台
        /// </summary>
        RestartTerminal = 0x01,
        /// <summary>
        /// 锁定 
        /// </summary>
        Lock = 0x02,
        /// <summary>
        /// 解锁
        /// </summary>
        Unlock = 0x03,

        /// <summary>
        /// 设置参数
        /// </summary>
        ParametersSetting = 0x04,

        /// <summary>
        /// 查询梅台状态
        /// </summary>
        QueryParameter = 0x07,

        /// <summary>
        /// 立即上抓
        /// </summary>
        Immediately = 0x0A,
        /// <summary>
        /// 升级
        /// </summary>
        Upgrade = 0x0B,
        /// <summary>
        /// 上传文件
        /// </summary>
        UploadFile = 0x0C,
        /// <summary>
        /// 下载文件
        /// </summary>
        DownloadFile = 0x0D,
        /// <summary>
        /// 删除梅台存储中的文件
        /// </summary>
        RemoveFilrOrDirectory = 0x0E,
        /// <summary>
        /// 设置缺省DBC文件
        /// </summary>
        SettingDefaultDBCFile = 0x0F,

        /// <summary>
        /// 命令摄像头
        /// </summary>
        Camera = 0x10,

        /// <summary>
        /// 设置缺省INK文件
        /// </summary>
        SettingDefaultINKFile = 0x11,

        /// <summary>
        /// 诊断
        /// </summary>
        Diagnosis = 0x12,

        /// <summary>
        /// 清零梅台里程
        /// </summary>
        ClearMileage= 0x13,

        /// <summary>
        /// 摄像头间隔设置
        /// </summary>
        CameraTimespan = 0x14,

        /// <summary>
        /// 设置缺省IDC文件
        /// </summary>
        SettingDefaultIDCFile = 0x15,

        /// <summary>
        /// 设置缺省CCF文件
        /// </summary>
        SettingDefaultCCFFile = 0x16,

        /// <summary>
        /// 清除通道
        /// </summary>
        ClearChannel=0x17,

        /// <summary>
        /// 录制CAN报文
        /// </summary>
        RecordCANMessage=0x18,
        /// <summary>
        /// 设置梅台的密码
        /// </summary>
        TerminalPassword=0x19,
        /// <summary>
        /// 透明传输
        /// </summary>
        Passthrough=0x1E,
        /// <summary>
        /// 触发
        /// </summary>
        DataTrigger = 0xFE
    }
}
