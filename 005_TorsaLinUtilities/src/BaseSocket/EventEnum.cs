/*
 * Outcome and kind codes for socket events. Numbering starts at 1, so the default value 0 matches
 * no member.
 */
namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    /// 事件结果
    /// </summary>
    public enum EventError : int
    {
        Success = 1,
        Failed = 2
    }

    /// <summary>
    /// 事件类型
    /// </summary>
    public enum EventMode : int
    {
        ConnectEvent = 1,
        WriteEvent = 2,
        ReadEvent = 3
    }
}
