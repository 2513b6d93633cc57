/*
 * Result codes for a socket event: Success is 1, Failed is 2.
 */
namespace TorsaLin.Utilities.BaseSocket
{
    public enum EventError
    {
        Success = 1,
        Failed = 2
    }
}
