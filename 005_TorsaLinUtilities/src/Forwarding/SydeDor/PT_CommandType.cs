/*
 * Byte codes for PT_ forwarding commands. Each member is named after its own hex value (E9 =
 * 0xE9), so the enum adds no meaning beyond the byte.
 */
namespace TorsaLin.Utilities.Forwarding.SydeDor
{
    /// <summary>
    /// 命令标识
    /// </summary>
    public enum PT_CommandType : byte
    {
        C3 = 0xc3,
        E0 = 0xe0,
        F0 = 0xf0,
        D3 = 0xd3,
        D1 = 0xD1,
        D0 = 0xd0,
        E1 = 0xe1,
        F1 = 0xf1,
        E2 = 0xe2,
        F2 = 0xf2,
        E4 = 0xe4,
        F4 = 0xf4,
        E5=0xe5,
        F5 = 0xf5,
        E8=0xe8,
        F8 = 0xf8,
        E9=0Xe9,
        F9 = 0xf9
    } 
}
