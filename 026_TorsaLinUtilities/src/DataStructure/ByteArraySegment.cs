/*
 * Describes a window over a byte array as an array reference, a start offset and a length, and
 * validates every window it is given through the Check helpers. The constructors and both Set
 * overloads reject a negative offset or count and any window running past the array's end with
 * ArgumentException, or ArgumentNullException for a null array. The Set overloads point one
 * instance at a new range or array instead of allocating another. Check gathers the guard methods
 * that throw when a condition or null test fails.
 */
using System;

namespace TorsaLin.Utilities.DataStructure
{
    /// <summary>
    /// 字节数组片段。定义了字节数组的一段。
    /// </summary>
    public sealed class ByteArraySegment//这个类不是线程安全的，但.net框架里的很多类都不是线程安全的。
    {
        /// <summary>
        /// The array is held by reference, so writes made to it elsewhere show through Data; it is
        /// null after the parameterless constructor.
        /// </summary>
        private byte[] _data;
        private int _offset;
        private int _count;

        /// <summary>
        /// 获取包含数据的字节数组。
        /// </summary>
        public byte[] Data
        {
            get { return _data; }
        }

        /// <summary>
        /// 获取第一个数据的偏移量。
        /// </summary>
        public int Offset
        {
            get { return _offset; }
        }

        /// <summary>
        /// 获取可用的字节数。
        /// </summary>
        public int Count
        {
            get { return _count; }
        }


        /// <summary>
        /// 初始化ByteArraySegment类的新实例。
        /// </summary>
        public ByteArraySegment()
        {
        }

        /// <summary>
        /// 使用int值初始化ByteArraySegment类的新实例。byte数组的大小由int值确定， 其值会存储在count属性中。
        /// </summary>
        /// <param name="count">数组的大小。</param>
        /// <exception cref="ArgumentException">count小于0</exception>
        public ByteArraySegment(int count)
        {
            // A count of 0 is allowed and gives an empty array; only a negative size throws,
            // before anything is allocated.
            Check.ThrowIfTrue(count < 0, "count", "count必须大于等于0。");

            _data = new byte[count];
            _offset = 0;
            _count = count;
        }

        /// <summary>
        /// 使用字节数组、偏移量和大小初始化ByteArraySegment类的新实例。
        /// </summary>
        /// <param name="data">包含数据的字节数组。</param>
        /// <param name="offset">第一个数据的偏移量。</param>
        /// <param name="count">数据的大小。</param>
        /// <exception cref="ArgumentNullException">data为null。</exception>
        /// <exception cref="ArgumentException">超出 data 的末尾。</exception>
        public ByteArraySegment(byte[] data, int offset, int count)
        {
            Check.ThrowIfNull(data, "data");

            Check.ThrowIfTrue(offset < 0, "offset", "offset必须大于等于0");
            Check.ThrowIfTrue(count < 0, "count", "count必须大于等于0。");

            // Written as a subtraction so it cannot overflow as offset + count could; a 10-byte
            // array with offset 4 accepts count 6 but rejects 7, and offset 12 fails even with
            // count 0 because 10 - 12 is below 0.
            Check.ThrowIfTrue(data.Length - offset < count, "data.Length-offset必须大于等于count。");

            this._data = data;
            this._offset = offset;
            this._count = count;
        }

        /// <summary>
        /// 初始化。
        /// </summary>
        public void Set(int offset, int count)
        {
            // This overload keeps the current array and checks the new range against Data.Length,
            // so it needs an array already set; after the parameterless constructor Data is null.
            Check.ThrowIfTrue(offset < 0, "offset", "offset必须大于等于0");
            Check.ThrowIfTrue(count < 0, "count", "count必须大于等于0。");

            Check.ThrowIfTrue(Data.Length - offset < count, "data.Length-offset必须大于等于count。");

            this._offset = offset;
            this._count = count;
        }

        /// <summary>
        /// 初始化。
        /// </summary>
        public void Set(byte[] data, int offset, int count)
        {
            // Runs the same checks as the three-argument constructor before any assignment, so a
            // rejected call leaves the previous array, offset and count unchanged.
            Check.ThrowIfNull(data, "data");
            Check.ThrowIfTrue(offset < 0, "offset", "offset必须大于等于0");
            Check.ThrowIfTrue(count < 0, "count", "count必须大于等于0。");

            Check.ThrowIfTrue(data.Length - offset < count, "data.Length-offset必须大于等于count。");

            this._data = data;
            this._offset = offset;
            this._count = count;
        }
    }

    /// <summary>
    /// 辅助类。
    /// </summary>
    public static class Check
    {
        /// <summary>
        /// 如果指定条件为true则抛出异常。
        /// </summary>
        /// <param name="condition">参数是否要接受检查。</param>
        /// <param name="message">显示的异常消息字符串。</param>
        /// <exception cref="System.ArgumentException">如果condition参数为true时抛出该异常。</exception>
        [System.Diagnostics.DebuggerStepThrough]
        public static void ThrowIfTrue(bool condition, string message)
        {
            // These helpers carry DebuggerStepThrough, so a debugger steps over them and stops at
            // the caller instead.
            if (condition)
            {
                throw new ArgumentException(message);
            }
        }

        /// <summary>
        /// 如果指定条件为true则抛出异常。
        /// </summary>
        /// <param name="condition">参数是否要接受检查。</param>
        /// <param name="paramName">产生异常的参数的名称。</param>
        /// <param name="message">显示的异常消息字符串。</param>
        /// <exception cref="System.ArgumentException">如果condition参数为true时抛出该异常。</exception>
        [System.Diagnostics.DebuggerStepThrough]
        public static void ThrowIfTrue(bool condition, string paramName, string message)
        {
            if (condition)
            {
                // ArgumentException takes the message first and the parameter name second.
                throw new ArgumentException(message, paramName);
            }
        }

        /// <summary>
        /// 如果指定条件为false则抛出异常。
        /// </summary>
        /// <param name="condition">参数是否要接受检查。</param>
        /// <param name="message">显示的异常消息字符串。</param>
        /// <exception cref="System.ArgumentException">如果condition参数为false时抛出该异常。</exception>
        [System.Diagnostics.DebuggerStepThrough]
        public static void ThrowIfFalse(bool condition, string message)
        {
            if (!condition)
            {
                throw new ArgumentException(message);
            }
        }

        /// <summary>
        /// 如果指定条件为false则抛出异常。
        /// </summary>
        /// <param name="condition">参数是否要接受检查。</param>
        /// <param name="paramName">产生异常的参数的名称。</param>
        /// <param name="message">显示的异常消息字符串。</param>
        /// <exception cref="System.ArgumentException">如果condition参数为false时抛出该异常。</exception>
        [System.Diagnostics.DebuggerStepThrough]
        public static void ThrowIfFalse(bool condition, string paramName, string message)
        {
            if (!condition)
            {
                throw new ArgumentException(message, paramName);
            }
        }

        /// <summary>
        /// 如果指定对象为null则抛出异常。
        /// </summary>
        /// <param name="obj">参数是否要接受检查。</param>
        /// <param name="paramName">产生异常的参数的名称。</param>
        /// <exception cref="System.ArgumentNullException">如果obj参数为null时抛出该异常。</exception>
        [System.Diagnostics.DebuggerStepThrough]
        public static void ThrowIfNull(object obj, string paramName)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        /// <summary>
        /// 如果指定对象为null则抛出异常。
        /// </summary>
        /// <param name="obj">参数是否要接受检查。</param>
        /// <param name="paramName">产生异常的参数的名称。</param>
        /// <param name="message">显示的异常消息字符串。</param>
        /// <exception cref="System.ArgumentNullException">如果obj参数为null时抛出该异常。</exception>
        [System.Diagnostics.DebuggerStepThrough]
        public static void ThrowIfNull(object obj, string paramName, string message)
        {
            if (obj == null)
            {
                // ArgumentNullException takes the parameter name first and the message second, the
                // reverse of ArgumentException.
                throw new ArgumentNullException(paramName, message);
            }
        }
    }
}
