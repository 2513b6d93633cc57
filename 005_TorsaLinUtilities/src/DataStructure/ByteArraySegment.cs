/*
 * Describes a mutable window of Count bytes starting at Offset inside a byte array that the
 * segment references but never copies. Every constructor and Set call validates the range before
 * storing anything, so a failed call leaves the earlier values in place. The default constructor
 * stores no array, so the three-argument Set must run before the two-argument one, which reads
 * Data.Length.
 */
using System;

namespace TorsaLin.Utilities.DataStructure
{
    /// <summary>
    /// 字节数组的一部分，叫做段。
    /// </summary>
    public sealed class ByteArraySegment
    {
        /// <summary>
        /// 数据存放处。
        /// </summary>
        public Byte[] Data { get { return _data; } }
        /// <summary>
        /// 段起始偏移
        /// </summary>
        public Int32 Offset { get { return _offset; } }
        /// <summary>
        /// 段长度
        /// </summary>
        public Int32 Count { get { return _count; } }
        /// <summary>
        /// 默认构造函数。
        /// </summary>
        public ByteArraySegment()
        {

        }
        /// <summary>
        /// 用Segment
        /// </summary>
        public ByteArraySegment(Int32 count)
        {
            Check.ThrowIfTrue(count < 0,
                "count", "count必须大于等于0。");

            // The fresh array is zero-filled and exactly count bytes long, so the segment covers
            // all of it; a count of 0 gives an empty array.
            this._data = new Byte[count];
            this._offset = 0;
            this._count = count;
        }

        public ByteArraySegment(Byte[] data, Int32 offset, Int32 count)
        {
            Check.ThrowIfNull(data, "data");

            Check.ThrowIfTrue(offset < 0,
                "offset", "offset必须大于等于0");
            Check.ThrowIfTrue(count < 0,
                "count", "count必须大于等于0。");
            // Written as a subtraction so that offset plus count cannot overflow; with Length 10
            // and offset 4, a count of 6 passes and a count of 7 is rejected.
            Check.ThrowIfTrue(data.Length - offset < count,
                "data.Length-offset必须大于等于count。");

            this._data = data;
            this._offset = offset;
            this._count = count;
        }

        /// <summary>
        /// Moves the window within the current array only, rechecking the new range against that
        /// array's length.
        /// </summary>
        public void Set(Int32 offset, Int32 count)
        {
            Check.ThrowIfTrue(offset < 0,
                "offset", "offset必须大于等于0");
            Check.ThrowIfTrue(count < 0,
                "count", "count必须大于等于0。");
            Check.ThrowIfTrue(Data.Length - offset < count,
                "data.Length-offset必须大于等于count。");

            this._offset = offset;
            this._count = count;
        }

        public void Set(Byte[] data, Int32 offset, Int32 count)
        {
            Check.ThrowIfNull(data, "data");

            Check.ThrowIfTrue(offset < 0,
                "offset", "offset必须大于等于0");
            Check.ThrowIfTrue(count < 0,
                "count", "count必须大于等于0。");
            Check.ThrowIfTrue(data.Length - offset < count,
                "data.Length-offset必须大于等于count。");

            this._data = data;
            this._offset = offset;
            this._count = count;
        }

        private Byte[] _data;
        private Int32 _offset;
        private Int32 _count;


    }

}
