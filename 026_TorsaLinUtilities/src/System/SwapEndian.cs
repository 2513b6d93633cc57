/*
 * 字节序翻转：返回同类型、字节顺序相反的值（0x1234 → 0x3412）。
 */
namespace System
{
    public static class SwapEndian
    {
        public static short SwapInt16(short n)
        {
            // The signed versions reinterpret the bits as unsigned, swap them and reinterpret
            // back.
            return (short)SwapUInt16((ushort)n);
        }

        public static ushort SwapUInt16(ushort n)
        {
            // For 0x1234, n >> 8 is 0x12 and n << 8 is 0x123400, which the cast cuts to 0x3400,
            // giving 0x3412.
            return (ushort)((n >> 8) | (n << 8));
        }

        public static int SwapInt32(int n)
        {
            return (int)SwapUInt32((uint)n);
        }

        public static uint SwapUInt32(uint n)
        {
            // Swaps each half and exchanges the halves, so 0x11223344 becomes 0x44332211.
            return ((uint)SwapUInt16((ushort)n) << 16) | SwapUInt16((ushort)(n >> 16));
        }

        public static long SwapInt64(long n)
        {
            return (long)SwapUInt64((ulong)n);
        }

        public static ulong SwapUInt64(ulong n)
        {
            return ((ulong)SwapUInt32((uint)n) << 32) | SwapUInt32((uint)(n >> 32));
        }
    }
}
