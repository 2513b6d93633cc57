/*
 * Represents an immutable view of Count bytes from Offset in a shared array, optionally tied to
 * the MemorySegment it came from. Construction validates the range once. BlockCopy writes caller
 * bytes into the underlying array, so every copy of the struct sees the change. Giveback hands the
 * chunk back to its segment by value, and equality compares references and positions rather than
 * byte contents.
 */
using System;

namespace TorsaLin.Utilities.DataStructure
{
    /// <summary>
    /// 内存块。
    /// </summary>
    public struct MemoryChunk : IEquatable<MemoryChunk>
    {
        /// <summary>
        /// 字节数组引用
        /// </summary>
        public Byte[] Data { get { return _data; } }
        /// <summary>
        /// 偏移量
        /// </summary>
        public Int32 Offset { get { return _offset; } }
        /// <summary>
        /// 内存块长度
        /// </summary>
        public Int32 Count { get { return _count; } }
        /// <summary>
        /// 字节数组片
        /// </summary>
        public MemorySegment MemorySegment { get { return _memorySegment; } }

        public void BlockCopy(Byte[] data, Int32 offset, Int32 count)
        {
            Check.ThrowIfNull(data, "data");

            Check.ThrowIfTrue(offset < 0,
                "offset", "offset必须大于等于0");
            Check.ThrowIfTrue(count < 0,
                "count", "count必须大于等于0。");
            Check.ThrowIfTrue(data.Length - offset < count,
                "data.Length-offset必须大于等于count。");
            Check.ThrowIfTrue(count > this._count,
                "count必须小于等于Count。");

            // Writes into this chunk's array starting at its own Offset, not at index zero.
            Buffer.BlockCopy(data, offset, this._data, this._offset, count);
        }

        /// <param name="data">数据字节数组的引用</param>
        /// <param name="offset">偏移量</param>
        /// <param name="count">长度</param>
        public MemoryChunk(Byte[] data, Int32 offset, Int32 count)
        {
            Check.ThrowIfNull(data, "data");

            Check.ThrowIfTrue(offset < 0,
                "offset", "offset必须大于等于0");
            Check.ThrowIfTrue(count < 0,
                "count", "count必须大于等于0");
            Check.ThrowIfTrue(data.Length - offset < count,
                "data.Length-offset必须大于等于count。");

            this._data = data;
            this._offset = offset;
            this._count = count;
            this._memorySegment = null;
        }

        public MemoryChunk(Byte[] data, Int32 offset, Int32 count, MemorySegment memorySegment)
        {
            Check.ThrowIfNull(data, "data");

            Check.ThrowIfTrue(offset < 0,
                "offset", "offset必须大于等于0");
            Check.ThrowIfTrue(count < 0,
                "count", "count必须大于等于0");
            Check.ThrowIfTrue(data.Length - offset < count,
                "data.Length-offset必须大于等于count。");

            this._data = data;
            this._offset = offset;
            this._count = count;
            // A null segment is accepted here, which gives a chunk that Giveback skips, the same
            // as one built with the three-argument constructor.
            this._memorySegment = memorySegment;
        }

        public void Giveback()
        {
            // Chunks with no owning segment, default instances included, are skipped; otherwise
            // the struct is passed by value.
            if (_memorySegment != null)
                _memorySegment.Giveback(this);
        }

        #region 比较
        public override int GetHashCode()
        {
            if (_data != null)
            {
                // MemorySegment is left out of the hash, which stays consistent with Equals;
                // offset 4 with count 4 XORs to 0, so it collides with offset 0 and count 0 over
                // the same array.
                return _data.GetHashCode() ^ _offset ^ _count;
            }
            else
                return 0;
        }

        public override bool Equals(object obj)
        {
            return ((obj is MemoryChunk) && this.Equals((MemoryChunk)obj));
        }

        public bool Equals(MemoryChunk other)
        {
            // The array and the segment are compared by reference, and the object casts bypass any
            // MemorySegment operator, so chunks over equal bytes held in different arrays are
            // unequal.
            return other._data == this._data && other._offset == this._offset &&
                other._count == this._count && (object)other.MemorySegment == (object)this.MemorySegment;
        }

        public static bool operator ==(MemoryChunk a, MemoryChunk b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(MemoryChunk a, MemoryChunk b)
        {
            return !(a == b);
        }
        #endregion

        /// <summary>
        /// Readonly fields mean a chunk never changes its range after construction;
        /// default(MemoryChunk) has null Data and hashes to 0.
        /// </summary>
        private readonly byte[] _data;
        private readonly Int32 _offset;
        private readonly Int32 _count;
        private readonly MemorySegment _memorySegment;
    }
}
