namespace TorsaLin.SyncStatus
{
    public enum SyncPointType : byte
    {
        None = 0x00,
        TorsaLin = 0x01,
        TorsaLinAPI,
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
        RealDataCalculate,
        /// <summary>
        /// 主服务
        /// </summary>
        Main,
        /// <summary>
        /// 接收终端上下线事件
        /// </summary>
        TerminalEvent,
        /// <summary>
        /// 命令行工具
        /// </summary>
        CommandLineTool,
        /// <summary>
        /// 实时数据先存盘再发送
        /// </summary>
        ApiSave,
        /// <summary>
        /// 扩展BMS
        /// </summary>
        extendbms
    }
}
