/*
 * Protocol codes for unit messages. Afn is the byte function class (authentication, settings,
 * control, queries, data upload, transparent transfer, faults, CAN, ECU upgrade), and Fn is the
 * ushort item code within it. TerminalEntity.CurrentDbcFn and ITerminalObjectQueue.Find take Fn
 * values, while ITerminalParse reports its Afn as a raw byte, so casts between these enums and
 * integers are part of normal use.
 */
namespace TorsaLin.Utilities.Protocol
{
    /// <summary>
    /// Declaration order does not follow value: ECU_UPGRADE (0x22) is listed after 0x41. Casting
    /// any byte to Afn succeeds and simply yields an unnamed value for unknown codes, so decoders
    /// should check Enum.IsDefined or switch with a default branch.
    /// </summary>
    public enum Afn : byte
    {

        /// <summary>
        /// 0x00 is also default(Afn), so an Afn field that was never assigned reads as RESPONSED.
        /// </summary>
        RESPONSED = 0x00,

        /// <summary>
        /// 认证
        /// </summary>
        AUTH = 0x02,

        /// <summary>
        /// 设置
        /// </summary>
        TERMINAL_SETTING = 0x04,

        /// <summary>
        /// 控制
        /// </summary>
        TERMINAL_COMTROL = 0x05,

        /// <summary>
        /// 参数查询
        /// </summary>
        TERMINAL_PARAMETER_QUERY = 0x0A,

        /// <summary>
        /// 数据回传
        /// </summary>
        TERMINAL_DATA = 0x0C,

        /// <summary>
        /// 状态查询
        /// </summary>
        TERMINAL_STATUS_QUERY = 0x0D,

        /// <summary>
        /// 透明传输
        /// </summary>
        TERMINAL_TRAN = 0x0F,

        /// <summary>
        /// 故障
        /// </summary>
        TERMINAL_FAULT = 0x20,

        /// <summary>
        /// 终端记录报文管理
        /// </summary>
        TERMINAL_CHARGE = 0x30,

        /// <summary>
        /// CAN总线原始报文
        /// </summary>
        TERMINAL_CANCMD = 0x41,

        /// <summary>
        /// ECU升级
        /// </summary>
        ECU_UPGRADE = 0x22


    }

    /// <summary>
    /// Each code packs the Fn number n as (n-1)/8 in the high byte and the single bit 1 &lt;&lt;
    /// ((n-1)%8) in the low byte. For F25, (25-1)/8 = 3 and (25-1)%8 = 0 give 0x0301. For F63, 62/8
    /// = 7 and 62%8 = 6 give bit 0x40, hence 0x0740. F1 to F8 have 0 in the high byte, so their
    /// codes are plain single bits. Every low byte has exactly one bit set, so default(Fn) = 0
    /// matches no member.
    /// </summary>
    public enum Fn : ushort
    {

        /// <summary>
        /// 认证和注册
        /// </summary>
        F1 = 0x0001,

        /// <summary>
        /// 链路接口检测
        /// </summary>
        F2 = 0x0002,

        /// <summary>
        /// 心跳
        /// </summary>
        F3 = 0x0004,

        /// <summary>
        /// 密钥协商
        /// </summary>
        F4 = 0x0008,

        /// <summary>
        /// 设置到服务器的链路
        /// </summary>
        F5 = 0x0010,

        /// <summary>
        /// 国家平台及远程升级
        /// </summary>
        F6 = 0x0020,

        /// <summary>
        /// 远程
        /// </summary>
        F7 = 0x0040,

        /// <summary>
        /// 指纹生成方案
        /// </summary>
        F8 = 0x0080,

        /// <summary>
        /// 短信设置安全芯片自毁功能使能
        /// </summary>
        F9 = 0x0101,

        /// <summary>
        /// 进入保护
        /// </summary>
        F10 = 0x0102,

        /// <summary>
        /// 进入设置
        /// </summary>
        F11 = 0x0104,

        /// <summary>
        /// 退出保护启动
        /// </summary>
        F12 = 0x0108,
        /// <summary>
        /// 上报车速脉冲系数
        /// </summary>
        F13 = 0x0110,

        /// <summary>
        /// 短信参数设置
        /// </summary>
        F14 = 0x0120,
        /// <summary>
        /// 短信激活安全芯片自毁，擦除TF卡中记录的所有DBC文件
        /// </summary>
        F15 = 0x0140,
        /// <summary>
        /// 设置定时上传时间
        /// </summary>
        F16 = 0x0180,
        /// <summary>
        /// 上报主要参数
        /// </summary>
        F17 = 0x0201,
        /// <summary>
        /// 上报外接信息
        /// </summary>
        F18 = 0x0202,
        /// <summary>
        /// 控制
        /// </summary>
        F19 = 0x0204,
        /// <summary>
        /// 参数设置
        /// </summary>
        F20 = 0x0208,

        /// <summary>
        /// 距离校准
        /// </summary>
        F21 = 0x0210,

        /// <summary>
        /// 参数查询
        /// </summary>
        F22 = 0x0220,

        /// <summary>
        /// 工作状态查询
        /// </summary>
        F23 = 0x0240,

        /// <summary>
        /// 设备软硬件版本
        /// </summary>
        F24 = 0x0280,
        /// <summary>
        /// 位置信息包
        /// </summary>
        F25 = 0x0301,
        /// <summary>
        /// 事件触发参数
        /// </summary>
        F26 = 0x0302,
        /// <summary>
        /// 应答
        /// </summary>
        F27 = 0x0304,
        /// <summary>
        /// 速度状态合日志
        /// </summary>
        F28 = 0x0308,
        /// <summary>
        /// 历史数据
        /// </summary>
        F29 = 0x0310,
        /// <summary>
        /// 报警使能开关
        /// </summary>
        F30 = 0x0320,
        /// <summary>
        /// 报警参数
        /// </summary>
        F31 = 0x0340,
        /// <summary>
        /// 报警定位信息
        /// </summary>
        F32 = 0x0380,
        /// <summary>
        /// 提取数据报文
        /// </summary>
        F33 = 0x0401,
        /// <summary>
        /// 提取数据控制
        /// </summary>
        F34 = 0x0402,
        /// <summary>
        /// CAN单帧提取开始
        /// </summary>
        F35 = 0x0404,
        /// <summary>
        /// CAN单帧提取设置
        /// </summary>
        F36 = 0x0408,

        /// <summary>
        /// 报警参数查询
        /// </summary>
        F41 = 0x0501,
        /// <summary>
        /// 报警追传信息查询
        /// </summary>
        F42 = 0x0502,
        /// <summary>
        /// 报警追传情况查询
        /// </summary>
        F43 = 0x0504,
        /// <summary>
        /// 单帧提取查询
        /// </summary>
        F44 = 0x0508,
        /// <summary>
        /// 命令帧提取结果查询
        /// </summary>
        F45 = 0x0510,
        /// <summary>
        /// 命令帧提取状态查询
        /// </summary>
        F46 = 0x0520,
        /// <summary>
        /// 报警后续跟踪信息查询
        /// </summary>
        F47 = 0x0540,
        /// <summary>
        /// 事件触发的工况数据和去重码提取中断请求
        /// </summary>
        F48 = 0x0580,
        /// <summary>
        /// DBC传输准备
        /// </summary>
        F49 = 0x0601,
        /// <summary>
        /// DBC文件传输
        /// </summary>
        F50 = 0x0602,
        /// <summary>
        /// DBC文件校验
        /// </summary>
        F51 = 0x0604,
        /// <summary>
        /// DBC数据断点续传
        /// </summary>
        F52 = 0x0608,

        /// <summary>
        /// 历史查询
        /// </summary>
        F63 = 0x0740,
        /// <summary>
        /// 梅台启动终端升级
        /// </summary>
        F64 = 0x0780,
        /// <summary>
        /// 终端发送升级包状态接收
        /// </summary>
        F68 = 0x0808,
    }
}
