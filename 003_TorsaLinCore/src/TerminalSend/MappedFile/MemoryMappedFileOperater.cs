/*
 * Opens a shared memory-mapped region and gives byte-level reads and writes on it.
 * MemoryMappedFileOperater is a lazily created singleton over a named, in-memory mapping of
 * 20,971,520 bytes. MemoryMappendFromFileOperater keeps its own singleton: it first tries to open
 * an existing mapping of its name, and otherwise backs one with a file in the application's base
 * directory. In both classes CreateOrGetFile must run before AccessorView is used, and the
 * Instance getters call it on first access. MappedFileExtension offers the same byte-by-byte
 * copying for any view accessor.
 */
using System.IO;
using System.IO.MemoryMappedFiles;

namespace TorsaLin.Core.TerminalSend.MappedFile
{

    /// <summary>
    /// 内存映射文件操作集
    /// </summary>
    public static class MappedFileExtension
    {
        /// <summary>
        /// 读取一组字节
        /// </summary>
        /// <param name="accessorView"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] Read(this MemoryMappedViewAccessor accessorView, long offset, long length)
        {
            // Copies one byte at a time into a new array of length bytes; offset is a position in
            // the view, not in the array.
            long count = 0;
            var buff = new byte[length];
            for (long i = offset; i < offset + length; i++)
            {
                buff[count] = accessorView.ReadByte(i);
                count++;
            }
            return buff;
        }
        /// <summary>
        /// 写一组字节并返回写入偏移位置
        /// </summary>
        /// <param name="accessorView"></param>
        /// <param name="bytes"></param>
        /// <param name="writeoffset"></param>
        /// <returns></returns>
        public static long Write(this MemoryMappedViewAccessor accessorView, byte[] bytes, long writeoffset)
        {
            // Returns the position just past the last byte written, e.g. 4 bytes written at 100
            // return 104, so calls can be chained.
            long wrtiteCount = writeoffset;
            for (long i = 0; i < bytes.Length; i++)
            {
                accessorView.Write(wrtiteCount, bytes[i]);
                wrtiteCount++;
            }
            return wrtiteCount;
        }
    }

    /// <summary>
    /// 内存映射文件共享 操作
    /// </summary>
    public class MemoryMappedFileOperater
    {
        /// <summary>
        /// 映射文件名称
        /// </summary>

        string fineName;


        static MemoryMappedFileOperater instance = null;

        public static MemoryMappedFileOperater Instance
        {
            get
            {
                if (instance == null)
                {
                    // CreateOrGetFile is virtual, but this getter always builds the base type; the
                    // derived class has its own Instance for that reason.
                    instance = new MemoryMappedFileOperater();
                    instance.CreateOrGetFile();
                }
                return instance;
            }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FineName
        {
            get
            {
                return fineName;
            }
            protected set
            {
                fineName = value;
            }
        }

        /// <summary>
        /// 文件置大容量
        /// </summary>

        long capacity = 20971520;

        public long Capacity
        {
            get
            {
                return capacity;
            }
            protected set
            {
                capacity = value;
            }
        }

        /// <summary>
        /// 文件
        /// </summary>

        MemoryMappedFile file;


        public MemoryMappedFile File
        {
            get
            {
                return file;
            }
            protected set
            {
                file = value;
            }
        }


        protected MemoryMappedViewAccessor accessorView = null;

        /// <summary>
        /// 文件访问器
        /// </summary>
        public MemoryMappedViewAccessor AccessorView
        {
            get
            {
                return accessorView;
            }
        }

        protected virtual void CreateOrGetFile()
        {
            FineName = "共享文件";
            // CreateOrOpen attaches to a mapping already made under this name by another process,
            // so every user of the name shares the same bytes.
            var memoryMappedFile = MemoryMappedFile.CreateOrOpen(FineName, capacity, MemoryMappedFileAccess.ReadWrite);
            File = memoryMappedFile;
            // With no offset or size given, the view covers the whole mapping.
            accessorView = memoryMappedFile.CreateViewAccessor();
        }
        /// <summary>
        /// 从共享文件中读取一组指定的值
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public byte[] Read(int offset, int length)
        {
            var count = 0;
            var buff = new byte[length];
            for (var i = offset; i < offset + length; i++)
            {
                buff[count] = AccessorView.ReadByte(i);
                count++;
            }
            return buff;
        }

        /// <summary>
        /// 往内存文件中写入一组字节
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="writeoffset"></param>
        /// <returns></returns>
        public int Write(byte[] bytes, int writeoffset)
        {
            var wrtiteCount = writeoffset;
            for (var i = 0; i < bytes.Length; i++)
            {
                AccessorView.Write(wrtiteCount, bytes[i]);
                wrtiteCount++;
            }
            // Returns the next free position after the written bytes.
            return wrtiteCount;
        }
    }

    /// <summary>
    /// 基于本地磁盘文件为载体的内存映射文件
    /// </summary>
    public class MemoryMappendFromFileOperater : MemoryMappedFileOperater
    {
        static MemoryMappendFromFileOperater instance = null;

        /// <summary>
        /// new hides the base Instance: MemoryMappedFileOperater.Instance still returns the
        /// memory-only singleton, so callers must name this class to get the disk-backed one.
        /// </summary>
        public static new MemoryMappendFromFileOperater Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MemoryMappendFromFileOperater();
                    instance.CreateOrGetFile();
                }
                return instance;
            }
        }

        protected override void CreateOrGetFile()
        {
            FineName = "磁盘共享文件";
            var curFile = System.AppDomain.CurrentDomain.BaseDirectory + FineName;
            MemoryMappedFile memoryMappedFile = null;
            try
            {
                // A mapping that already exists under this name is reused, and the disk file is
                // not touched.
                memoryMappedFile = MemoryMappedFile.OpenExisting(FineName);
            }
            catch (FileNotFoundException)
            {
                // Both branches map the file with Capacity, and CreateFromFile grows a shorter
                // file to that size. leaveOpen is false, so the stream is closed when the mapping
                // is disposed.
                if (!System.IO.File.Exists(curFile))
                {
                    var saveFW = new System.IO.FileStream(curFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                    memoryMappedFile = MemoryMappedFile.CreateFromFile(saveFW, FineName, Capacity, MemoryMappedFileAccess.ReadWrite, new MemoryMappedFileSecurity(), HandleInheritability.Inheritable, false);
                }
                else
                {
                    var saveFW = new System.IO.FileStream(curFile, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                    memoryMappedFile = MemoryMappedFile.CreateFromFile(saveFW, FineName, Capacity, MemoryMappedFileAccess.ReadWrite, new MemoryMappedFileSecurity(), HandleInheritability.Inheritable, false);
                }
            }
            File = memoryMappedFile;
            accessorView = memoryMappedFile.CreateViewAccessor();
        }
    }
}
