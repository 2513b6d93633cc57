/*
 * Keeps one length-prefixed UTF-16 string at a fixed place in a memory-mapped view, so every read
 * and write goes straight to the mapped bytes. The slot is an 8-byte long holding the byte count,
 * followed by MaxLength * 3 data bytes. Offset points at the data, so the count always sits at
 * Offset - 8.
 */
using System;
using System.Text;

namespace TorsaLin.Core.TerminalSend.MappedFile
{
    /// <summary>
    ///  自定义的结果类，一个byte可以为3个字符占位用，
    ///  [2,4,5,67,3,3]分别存相应的值
    ///  前8位为长度，后续为字符位置，每次导入字符后进行指针漂移
    /// </summary>
    public class MString
    {
        private System.IO.MemoryMappedFiles.MemoryMappedViewAccessor access;
        private int maxLength;
        private long offset;
        public String Value
        {
            get
            {
                // Re-reads the count and the bytes on every get, so a write made through another
                // view of the same mapping shows up here; a count of 0 gives an empty string.
                long count = 0;
                Access.Read(Offset - 8, out count);
                val = Encoding.Unicode.GetString(Access.Read((int)Offset, count));
                return val;
            }
            set
            {
                // The write is skipped when value equals the last string read or written here;
                // since val starts empty, assigning an empty string before any read writes
                // nothing.
                if (val != value)
                {
                    val = value;
                    var bytes = Encoding.Unicode.GetBytes(val);
                    // Longer data is cut to MaxLength * 3 bytes: with the default 512 that is 1536
                    // bytes, or 768 UTF-16 chars.
                    if (bytes.Length > FileMaxLength - 8)
                    {
                        var buff = new byte[FileMaxLength - 8];
                        Buffer.BlockCopy(bytes, 0, buff, 0, buff.Length);
                        bytes = buff;
                    }
                    curstringoffset = Access.Write(bytes, Offset);
                    long len = bytes.Length;
                    Access.Write(Offset - 8, ref len);
                }
            }
        }

        protected String val = String.Empty;
        /// <summary>
        /// 当前字符串的偏移量
        /// </summary>
        private long curstringoffset = 0;

        public MString(long offset, System.IO.MemoryMappedFiles.MemoryMappedViewAccessor access, int maxLength = 512)
        {
            this.Access = access;
            this.Offset = offset + 8;
            this.MaxLength = maxLength;
        }

        protected System.IO.MemoryMappedFiles.MemoryMappedViewAccessor Access
        {
            get
            {
                return access;
            }
            set
            {
                access = value;
            }
        }

        /// <summary>
        /// 文件的最大长度
        /// </summary>
        public int FileMaxLength
        {
            // Whole slot size including the prefix, e.g. 512 * 3 + 8 = 1544 bytes.
            get { return MaxLength * 3 + 8; }
        }

        public int MaxLength
        {
            get
            {
                return maxLength;
            }
            protected set
            {
                maxLength = value;
            }
        }

        public long Offset
        {
            get
            {
                return offset;
            }
            protected set
            {
                offset = value;
            }
        }
    }
}
