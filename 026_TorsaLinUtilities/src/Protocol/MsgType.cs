namespace TorsaLin.Utilities.Protocol
{
    /// <summary>
    /// TorsaLin Protocol Type MsgType
    /// </summary>
    public enum MsgType : ushort
    {
        /// <summary>
        /// 0x0000 RESPONED 响应
        /// </summary>
        RESPONED = 0x0000,

        /// <summary>
        /// 0x0101 AUTHENTICATION 认证请求
        /// </summary>
        AUTHENTICATION = 0x0101,

        /// <summary>
        /// 0x0102 AUTHENTICATION_RES 认证应答
        /// </summary>
        AUTHENTICATION_RES = 0x0102,

        /// <summary>
        /// 0x0F0F CLOSE_CONNECT 断开连接
        /// </summary>
        CLOSE_CONNECT = 0x0F0F,

        /// <summary>
        /// 0x0E0E HEARTBEAT 心跳
        /// </summary>
        HEARTBEAT = 0x0E0E,

        /// <summary>
        /// 0x0707 PASSTHROUGH 透传请求
        /// </summary>
        PASSTHROUGH = 0x0707,

        /// <summary>
        /// 0x0708 PASSTHROUGH_RES 透传应答
        /// </summary>
        PASSTHROUGH_RES = 0x0708,

        /// <summary>
        /// 0x0801 TERMINAL_REGISTRATION 终端注册
        /// </summary>
        TERMINAL_REGISTRATION = 0x0801,

        /// <summary>
        /// 0x0803 TERMINAL_DATA_EXCHANGE 终端数据交换命令请求
        /// </summary>
        TERMINAL_DATA_EXCHANGE = 0x0803,

        /// <summary>
        /// 0x0805 TERMINAL_CANCELED 终端注销命令请求
        /// </summary>
        TERMINAL_CANCELED = 0x0805,

        /// <summary>
        /// 0xEEEE SYNCSTATUS_TRANSPARENT 同步状态透传
        /// </summary>
        SYNCSTATUS_TRANSPARENT = 0xEEEE
    }
}
