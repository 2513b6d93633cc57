/*
 * Passes integers of six types through the SwapEndian byte swappers, swapping only when the
 * ISLittleEndian flag is false. The flag comes from a private field that is set only by its
 * initializer, so every overload here returns its input unchanged.
 */
namespace System
{
    public static class EndianExtensions
    {
        public static bool ISLittleEndian {
            get {
                return EndianExtensions._ISLittleEndian;
            }
        }

        public static short CheckEndianTransform(this short n) {
            if (EndianExtensions.ISLittleEndian) {
                return n;
            }
            else
                return SwapEndian.SwapInt16(n);
        }

        public static ushort CheckEndianTransform(this ushort n) {
            if (EndianExtensions.ISLittleEndian) {
                return n;
            }
            else
                return SwapEndian.SwapUInt16(n);
        }

        public static int CheckEndianTransform(this int n) {
            if (EndianExtensions.ISLittleEndian) {
                return n;
            }
            else
                return SwapEndian.SwapInt32(n);
        }

        public static uint CheckEndianTransform(this uint n) {
            if (EndianExtensions.ISLittleEndian) {
                return n;
            }
            else
                return SwapEndian.SwapUInt32(n);
        }

        public static long CheckEndianTransform(this long n) {
            if (EndianExtensions.ISLittleEndian) {
                return n;
            }
            else
                return SwapEndian.SwapInt64(n);
        }

        public static ulong CheckEndianTransform(this ulong n) {
            if (EndianExtensions.ISLittleEndian) {
                return n;
            }
            else
                return SwapEndian.SwapUInt64(n);
        }

        /// <summary>
        /// This private field is assigned only by its initializer, so ISLittleEndian always reads
        /// true.
        /// </summary>
        private static bool _ISLittleEndian = true;
    }
}
