/*
 * MSGSEQ codes of the API protocol that the core compares by name. The codes are those of the
 * parses; GroupParameterSet and SystemConfigSet have no parse and take the next free codes.
 */
namespace TorsaLin.API.Protocols
{
    public enum APIProtocolType : ushort
    {
        /// <summary>
        /// 终端注册
        /// </summary>
        TerminalRegisted = 0x0801,
        /// <summary>
        /// 终端注销
        /// </summary>
        UnRegisted = 0x0805,
        /// <summary>
        /// 向incom获取终端在线状态
        /// </summary>
        TerminalOnLineStatus = 0xEAAF,
        /// <summary>
        /// 向incom获取终端在线状态数据返回
        /// </summary>
        TerminalOnLineStatusRes = 0xEAB0,
        /// <summary>
        /// 分组参数设置
        /// </summary>
        GroupParameterSet,
        /// <summary>
        /// 系统配置设置
        /// </summary>
        SystemConfigSet,
    }
}
