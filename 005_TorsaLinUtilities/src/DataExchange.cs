/*
 * Value type carrying a SEQ, a byte buffer and a separate Length; copies share the same Buffer
 * array.
 */
using System;

namespace TorsaLin.Utilities
{
    /// <summary>
    /// 数据交换
    /// </summary>
    public struct DataExchange
    {
        /// <summary>
        /// 用户标识
        /// </summary>
        public int SEQ;
        public byte[] Buffer;
        public int Length;
    }
}
