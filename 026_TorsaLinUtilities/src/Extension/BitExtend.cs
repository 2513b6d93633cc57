/*
 * Extension methods that test whether one bit of a status value is set. Each builds a mask with a
 * single 1 at position bit (bit 0 is the least significant) and checks that masking the status
 * keeps it. The byte, short and ushort versions first widen the status to int, and that widening
 * decides what the higher bits return.
 */
namespace TorsaLin.Utilities.Extension {
    /// <summary>
    /// 为byte、short、int型数据添加扩展方法
    /// </summary>
    public static class BitExtend {
        /// <summary>
        /// 获取特定位
        /// </summary>
        /// <param name="status">状态值</param>
        /// <param name="bit">指定位</param>
        /// <returns></returns>
        public static bool GetPointBit(this uint status, int bit) {
            // For example, status 0x05 with bit 2 gives flag 4, and 5 & 4 == 4, so the result is
            // true. C# uses only the low 5 bits of the shift count, so bit 32 acts like bit 0.
            var flag = 1u << bit;
            return (status & flag) == flag;
        }
        /// <summary>
        /// 获取特定位
        /// </summary>
        /// <param name="status">状态值</param>
        /// <param name="bit">指定位</param>
        /// <returns></returns>
        public static bool GetPointBit(this int status, int bit) {
            // Bit 31 gives flag int.MinValue, so any negative status returns true for it.
            var flag = 1 << bit;
            return (status & flag) == flag;
        }
        /// <summary>
        /// 获取特定位
        /// </summary>
        /// <param name="status">状态值</param>
        /// <param name="bit">指定位</param>
        /// <returns></returns>
        public static bool GetPointBit(this byte status, int bit) {
            // The byte is zero-extended to int, so bits 8 to 31 always return false. For example,
            // 0x80 with bit 7 returns true.
            var flag = 1 << bit;
            return (status & flag) == flag;
        }
        /// <summary>
        /// 获取特定位
        /// </summary>
        /// <param name="status">状态值</param>
        /// <param name="bit">指定位</param>
        /// <returns></returns>
        public static bool GetPointBit(this short status, int bit) {
            // The short is sign-extended to int, so a negative status such as -1 also returns true
            // for bits 16 to 31, for example bit 20.
            var flag = 1 << bit;
            return (status & flag) == flag;
        }
        /// <summary>
        /// 获取特定位
        /// </summary>
        /// <param name="status">状态值</param>
        /// <param name="bit">指定位</param>
        /// <returns></returns>
        public static bool GetPointBit(this ushort status, int bit) {
            // The ushort is zero-extended, so bits 16 to 31 always return false, even for 0xFFFF.
            var flag = 1 << bit;
            return (status & flag) == flag;
        }
    }
}
