/*
 * A pool that carves one large byte array into equal fixed-size chunks and hands them out and
 * takes them back through a concurrent stack. The constructor pushes every chunk up front. Rent
 * pops one or, when the stack is empty, allocates a standalone chunk with no owner. Giveback,
 * which MemoryChunk.Giveback also reaches, pushes back only chunks that this segment created, so
 * fallback chunks never enter the pool.
 */
using System;
using System.Collections.Concurrent;

namespace TorsaLin.Utilities.DataStructure {
    /// <summary>
    /// MemoryChunk段，适用大内存MemoryChunk申请归还，能有效减少垃圾回收器的停顿。
    /// </summary>
    public sealed class MemorySegment {
        /// <summary>
        /// 一个MemorySegmentPool中的MemoryChunk最大个数
        /// </summary>
        private readonly int _segmentChunksCount;
        /// <summary>
        /// 一个MemoryChunk的有效字节数
        /// </summary>
        private readonly int _chunkSize;
        /// <summary>
        /// MemoryChunk的队列
        /// </summary>
        private readonly ConcurrentStack<MemoryChunk> _chunks;
        /// <summary>
        /// 内部字节数组
        /// </summary>
        private readonly byte[] _bytes;
        /// <summary>
        /// MemorySegmentPool中的MemoryChunk最大个数
        /// </summary>
        public int SegmentChunksCount {
            get { return _segmentChunksCount; }
        }
        /// <summary>
        /// 当前可用的MemoryChunk数量
        /// </summary>
        public int AvailableChunkCount {
            get { return _chunks.Count; }
        }
        /// <summary>
        /// 当前可用有效总字节数
        /// </summary>
        public int AvailableByteCount {
            // Counts only chunks currently in the stack. For example, 8 chunks of 1024 bytes with
            // 3 rented gives 5 × 1024 = 5120.
            get { return _chunks.Count * _chunkSize; }
        }
        /// <summary>
        /// Chunk块字节数
        /// </summary>
        public int ChunkSize {
            get { return _chunkSize; }
        }
        /// <summary>
        /// 总有效字节数
        /// </summary>
        public int SegmentSize {
            get { return _segmentChunksCount * _chunkSize; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="segmentChunksCount">块个数</param>
        /// <param name="chunkSize">Chunk块字节数</param>
        public MemorySegment(int segmentChunksCount, int chunkSize) {
            Check.ThrowIfTrue(segmentChunksCount <= 0, "segmentChunks", "segmentChunks不能<=0。");
            Check.ThrowIfTrue(chunkSize <= 0, "chunkSize", "chunkSize不能<=0。");
            _segmentChunksCount = segmentChunksCount;
            _chunkSize = chunkSize;
            // The whole pool is one allocation. For example, 100 chunks of 4096 bytes make a
            // single 409600-byte array.
            _bytes = new byte[_segmentChunksCount * _chunkSize];
            _chunks = new ConcurrentStack<MemoryChunk>();
            for (var i = 0; i < _segmentChunksCount; i++) {
                // Chunk i covers bytes from i × chunkSize up to (i + 1) × chunkSize. With a
                // chunkSize of 4096, chunk 2 starts at 8192.
                var chunk = new MemoryChunk(_bytes, i * _chunkSize, _chunkSize, this);
                _chunks.Push(chunk);
            }
        }
        /// <summary>
        /// 租用一个MemoryChunk
        /// </summary>
        /// <returns></returns>
        public MemoryChunk Rent() {
            MemoryChunk chunk;
            // When the pool is empty the caller still gets a chunk of the same size, but it has a
            // fresh array and a null owner.
            return _chunks.TryPop(out chunk) ? chunk : new MemoryChunk(new Byte[_chunkSize], 0, _chunkSize);
        }
        /// <summary>
        /// 归还一个MemoryChunk
        /// </summary>
        /// <param name="chunk"></param>
        public void Giveback(MemoryChunk chunk) {
            // Because equality compares all fields, only an all-default chunk (null array, zero
            // offset and count, no owner) trips this check.
            Check.ThrowIfTrue(chunk == default(MemoryChunk), "chunk", "chunk不能等于default(MemoryChunk)。");
            // Chunks from another segment or from the Rent fallback are ignored silently rather
            // than pooled.
            if (chunk.MemorySegment == this)
                _chunks.Push(chunk);
        }
    }
}
