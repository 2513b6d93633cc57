/*
 * Kinds of socket event: connect, write and read, numbered 1 to 3.
 */
namespace TorsaLin.Utilities.BaseSocket
{
    public enum EventMode
    {
        ConnectEvent = 1,
        WriteEvent = 2,
        ReadEvent = 3
    }
}
