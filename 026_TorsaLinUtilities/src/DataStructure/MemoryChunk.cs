/*
 * An immutable value that describes a window (array, offset, count) into a byte array and can be
 * tied to the MemorySegment that owns it, so the window can be handed back for reuse. Both
 * constructors check that the window fits inside the array. BlockCopy writes into the window, and
 * Giveback returns the chunk to its owner. Equality compares all four fields, with the array and
 * the segment compared by reference, so chunks can serve as lookup keys.
 */
using System;

namespace TorsaLin.Utilities.DataStructure {
    /// <summary>
    /// 简洁的内存字节段，尽量避免发生复制行为，大内存请用MemorySegmentPool来包含chunk，防止垃圾回收器停顿；不宜超过84000的MemoryChunk；<para />
    /// 在32位编译下，仅占12字节；<para />
    /// 此struct可以复制（struct复制是按值的，此处引用不可改变） 
    /// </summary>
    public struct MemoryChunk : IEquatable<MemoryChunk> {
        /// <summary>
        /// 字节数组
        /// </summary>
        private readonly byte[] _data;
        /// <summary>
        /// 偏移
        /// </summary>
        private readonly Int32 _offset;
        /// <summary>
        /// 有效字节数
        /// </summary>
        private readonly Int32 _count;
        /// <summary>
        /// 所属的MemorySegmentPool
        /// </summary>
        private readonly MemorySegment _memorySegment;
        /// <summary>
        /// 数据
        /// </summary>
        public Byte[] Data {
            // Returns the whole backing array, which may be shared with other chunks. Readers must
            // apply Offset and Count themselves.
            get { return _data; }
        }
        /// <summary>
        /// 偏移
        /// </summary>
        public Int32 Offset {
            get { return _offset; }
        }
        /// <summary>
        /// 有效字节数
        /// </summary>
        public Int32 Count {
            get { return _count; }
        }
        /// <summary>
        /// 所属的MemorySegmentPool
        /// </summary>
        public MemorySegment MemorySegment {
            get { return _memorySegment; }
        }
        /// <summary>
        /// 分片的字节数组复制
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public void BlockCopy(Byte[] data, Int32 offset, Int32 count) {
            // These checks cover the source range and the chunk's own size. For example, a 10-byte data array with
            // offset 4 allows a count of at most 6.
            Check.ThrowIfNull(data, "data");
            Check.ThrowIfTrue(offset < 0, "offset", "offset必须大于等于0");
            Check.ThrowIfTrue(count < 0, "count", "count必须大于等于0。");
            // The test is written as a subtraction of two non-negative values, so it cannot
            // overflow the way offset + count could near Int32.MaxValue. For example, length 12,
            // offset 10 and count 5 give 2 < 5, which throws.
            Check.ThrowIfTrue(data.Length - offset < count, "data.Length-offset必须大于等于count。");
            Check.ThrowIfTrue(count > _count, "count", "count必须小于等于Count。");
            // Copies into this chunk's own window, starting at _offset in the shared array.
            Buffer.BlockCopy(data, offset, _data, _offset, count);
        }
        /// <summary>
        /// 构造函数(以byte[]构造，通常MemorySegment.Rent()会用到此行为)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public MemoryChunk(Byte[] data, Int32 offset, Int32 count) {
            // A chunk built this way has no owner, so its Giveback does nothing.
            Check.ThrowIfNull(data, "data");
            Check.ThrowIfTrue(offset < 0, "offset", "offset必须大于等于0");
            Check.ThrowIfTrue(count < 0, "count", "count必须大于等于0");
            Check.ThrowIfTrue(data.Length - offset < count, "data.Length-offset必须大于等于count。");
            _data = data;
            _offset = offset;
            _count = count;
            // A struct constructor must assign every field, so the owner is set to null
            // explicitly.
            _memorySegment = null;
        }
        /// <summary>
        /// 构造函数(以byte[]构造，通常MemorySegment会用到此行为)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <param name="memorySegment"></param>
        public MemoryChunk(Byte[] data, Int32 offset, Int32 count, MemorySegment memorySegment) {
            // memorySegment is not checked and may be null, which makes Giveback a no-op just as
            // with the three-argument constructor.
            Check.ThrowIfNull(data, "data");
            Check.ThrowIfTrue(offset < 0, "offset", "offset必须大于等于0");
            Check.ThrowIfTrue(count < 0, "count", "count必须大于等于0");
            Check.ThrowIfTrue(data.Length - offset < count, "data.Length-offset必须大于等于count。");
            _data = data;
            _offset = offset;
            _count = count;
            _memorySegment = memorySegment;
        }
        /// <summary>
        /// 归还，需配合MemorySegment使用。
        /// </summary>
        public void Giveback() {
            // A chunk without an owner, such as one from Rent's fallback, is simply dropped here
            // and left to the garbage collector.
            if (_memorySegment != null)
                _memorySegment.Giveback(this);
        }
        /// <summary>
        /// 将MemoryChunk作为KEY来查表
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() {
            // XOR with offset and count can collide. For example, offset 64 with count 64 cancels
            // to the bare array hash. default(MemoryChunk) has a null array and hashes to 0.
            if (_data != null)
                return _data.GetHashCode() ^ _offset ^ _count;
            return default(Int32);
        }
        /// <summary>
        /// 类因为重载了op_Equality方法，所以重写Equals方法原意是false
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj) {
            // A null argument or one of any other type gives false. A boxed MemoryChunk is unboxed
            // and compared field by field.
            return obj is MemoryChunk && Equals((MemoryChunk)obj);
        }
        /// <summary>
        /// Compare，可以实现IEquatable接口较好
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(MemoryChunk other) {
            // Two chunks over the same array and range but with different owners are unequal. This
            // is what lets MemorySegment.Giveback reject default(MemoryChunk).
            return other._data == this._data && other._offset == this._offset && other._count == this._count && other.MemorySegment == this.MemorySegment;
        }
        /// <summary>
        /// 检查相等性
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator ==(MemoryChunk a, MemoryChunk b) { return a.Equals(b); }
        /// <summary>
        /// 检查不等性
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator !=(MemoryChunk a, MemoryChunk b) { return !(a == b); }
    }
}
