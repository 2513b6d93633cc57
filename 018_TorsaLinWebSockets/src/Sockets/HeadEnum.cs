/*
 * WebSocket 握手请求中 WebSocketHttpRequestHead 识别的头部名称。
 */
namespace TorsaLin.WebSockets.Sockets
{
    /// <summary>
    /// No values are given, so members count from 0 (Origin) to 7 (Cache_Control) in declaration
    /// order.
    /// </summary>
    public enum HeadEnum
    {
        Origin,
        Sec_WebSocket_Key,
        Connection,
        Upgrade,
        Sec_WebSocket_Version,
        User_Agent,
        Host,
        Cache_Control
    }
}
