/*
 * Maps a fixed record of an int, two strings and a DateTime onto a memory-mapped view, starting at
 * an offset the caller gives. Each field is wrapped lazily in MInt, MString or MDateTime. The
 * first access to a field claims its place through GetOffset, which returns the running offset and
 * moves it past the field. The constructor calls init, so the layout is fixed at creation in a
 * known order; StartOffset, EndOffset and Size then describe the span used.
 */
using System;

namespace TorsaLin.Core.TerminalSend.MappedFile
{
    /// <summary>
    /// 映射的基础数据
    /// </summary>
    public class MappedDataEntity
    {
        long offset;
        System.IO.MemoryMappedFiles.MemoryMappedViewAccessor access;
        public DateTime Date
        {
            get
            {
                if (mDate == null)
                {
                    mDate = new MDateTime(GetOffset(8), Access);
                }
                return mDate.Value;
            }
            set
            {
                if (mDate == null)
                {
                    mDate = new MDateTime(GetOffset(8), Access);
                }
                mDate.Value = value;
            }
        }

        public int Testint
        {
            get
            {
                if (testint == null)
                {
                    testint = new MInt(GetOffset(4), Access);
                }
                return testint.Value;
            }
            set
            {
                if (testint == null)
                {
                    testint = new MInt(GetOffset(4), Access);
                }
                testint.Value = value;
            }
        }

        public String Name
        {
            get
            {
                if (_Name == null)
                {
                    // 3080 equals 1024 * 3 + 8, the slot size of a 1024-char MString.
                    _Name = new MString(GetOffset(3080), Access, 1024);
                }
                return _Name.Value;
            }
            set
            {
                if (_Name == null)
                {
                    _Name = new MString(GetOffset(3080), Access, 1024);
                }
                _Name.Value = value;
            }
        }


        public String Name1
        {
            get
            {
                if (_Name1 == null)
                {
                    // Takes its size from _Name, so Name must already have been read or written;
                    // init ensures this.
                    _Name1 = new MString(GetOffset(_Name.FileMaxLength), Access, 1024);
                }
                return _Name1.Value;
            }
            set
            {
                if (_Name1 == null)
                {
                    _Name1 = new MString(GetOffset(_Name.FileMaxLength), Access, 1024);
                }
                _Name1.Value = value;
            }
        }


        MDateTime mDate = null;
        MInt testint = null;
        MString _Name = null;
        MString _Name1 = null;

        public MappedDataEntity(long startoffset, System.IO.MemoryMappedFiles.MemoryMappedViewAccessor access)
        {
            this.offset = this.StartOffset = startoffset;
            this.Access = access;
            init();
        }

        /// <summary>
        /// Reading in this order lays the fields out as Testint at start (4 bytes), Name at start +
        /// 4 (3080), Name1 at start + 3084 (3080) and Date at start + 6164 (8), so Size is 6172.
        /// Reordering these reads moves the fields, and Name1 would fail if it ran before Name.
        /// </summary>
        protected void init()
        {
            var testintVal = this.Testint;
            var value = Name;
            var nameVal = Name1;
            var DateVal = Date;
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
        /// Returns the current offset and reserves objLength bytes after it. Because each wrapper
        /// is cached, only the first access to a property calls this.
        /// </summary>
        protected long GetOffset(int objLength)
        {
            long result = offset;
            offset = offset + objLength;
            this.EndOffset = offset;
            return result;
        }

        public int Size
        {
            get
            {
                return (int)(EndOffset - StartOffset);
            }
        }

        /// <summary>
        /// 起始偏移量
        /// </summary>
        public long StartOffset { get; protected set; }

        /// <summary>
        /// 终止偏移量
        /// </summary>
        public long EndOffset { get; protected set; }
    }
}
