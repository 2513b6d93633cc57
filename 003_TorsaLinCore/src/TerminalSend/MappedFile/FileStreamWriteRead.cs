/*
 * Buffers bytes in a file on disk: Write puts each array through one file handle and flushes it,
 * and Read pulls chunks back through a second handle on the same file. Because of the second
 * handle, reading keeps its own position apart from writing. Both positions are published through
 * 64-bit interlocked properties, and Dispose closes both handles.
 */
using System;
using System.IO;

namespace TorsaLin.Core.TerminalSend.MappedFile
{
    /// <summary>
    /// 把一个流映射成一个文件。读等信息
    /// </summary>
    public class FileStreamWriteRead:IDisposable
    {
        private string fileName;

        /// <summary>
        /// Offset of the read handle after the latest Read. It goes through Interlocked so a 64-bit
        /// value is never torn in a 32-bit process.
        /// </summary>
        private long currentRead = 0;

        /// <summary>
        /// Holds the file length after the latest Write, not the writer's position.
        /// </summary>
        private long cureentWrite = 0;

        private DateTime lastSaveTime;

        protected FileStream writeFileStrema = null;

        protected FileStream readFileStrema = null;

     

        private BinaryWriter wrieStream;

        protected BinaryReader readStream;

        /// <summary>
        /// One shared empty array, returned by every Read that finds no bytes.
        /// </summary>
        private byte[] defaultarr = new byte[0];

        /// <summary>
        /// Cleared by Dispose; Write and Read throw ObjectDisposedException once it is false.
        /// </summary>
        private bool canWriteRead = true;

        public string FileName
        {
            get { return fileName; }
            protected set { fileName = value; }
        }
        public long CurrentRead
        {
            get { return System.Threading.Interlocked.Read(ref currentRead); }
            protected set { System.Threading.Interlocked.Exchange(ref currentRead, value); }
        }
        public long CureentWrite
        {
            get { return System.Threading.Interlocked.Read(ref cureentWrite); }
            protected set { System.Threading.Interlocked.Exchange(ref cureentWrite, value); }
        }

        protected BinaryWriter WrieStream
        {
            get { return wrieStream; }
        }

        protected BinaryReader ReadStream
        {
            get { return readStream; }
        }
        public FileStreamWriteRead(string fileName)
        {
            FileName = fileName;
            string dir = Path.GetDirectoryName(FileName);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
  
            // For a new file the writer creates it first, so the reader's OpenOrCreate just opens
            // it; FileShare.ReadWrite lets both handles coexist.
            if (!File.Exists(FileName))
            {
                writeFileStrema = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite
                    ,FileShare.ReadWrite);

                readFileStrema = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite
                    , FileShare.ReadWrite);


            }
            else
            {
                writeFileStrema = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite
    , FileShare.ReadWrite);

                readFileStrema = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite
    , FileShare.ReadWrite);
            }

            wrieStream = new BinaryWriter(writeFileStrema);

            readStream = new BinaryReader(readFileStrema);
            
            CanWriteRead = true;

        }

        public DateTime LastSaveTime
        {
            get { return lastSaveTime; }
            protected set { lastSaveTime = value; }
        }
        public  bool CanWriteRead
        {
            get { return canWriteRead; }
            protected set {   canWriteRead=value;}
        }


        public void Write(byte[] str)
        {
            if (!CanWriteRead)
            {
               throw new ObjectDisposedException(this.GetType().Name);
            }
            // Locking keeps concurrent writes from interleaving. Flush pushes the bytes to the
            // file so the separate read handle can see them.
            lock (wrieStream)
            {
                wrieStream.Write(str);
                wrieStream.Flush();
            }
            // Read outside the lock, so under concurrent writes it shows whatever length the file
            // has at that moment.
            CureentWrite = wrieStream.BaseStream.Length;
            LastSaveTime = DateTime.Now;
        }


        public byte[] Read(int bufferSize = 2048)
        {
            if (!CanWriteRead)
            {
                 throw new ObjectDisposedException(this.GetType().Name);
            }
            byte[] buffer = new byte[bufferSize];//每次读2k
            int currentReadCounts = 0;
            lock (readStream)
            {
                currentReadCounts = readStream.Read(buffer, 0, buffer.Length);
                // Recorded inside the lock so the position matches this read's result.
                CurrentRead = readStream.BaseStream.Position;                
            }
            // With the default 2048 and 500 bytes left, a fresh 500-byte copy is returned. Zero
            // bytes returns the shared empty array, and a full read returns the buffer itself.
            if (currentReadCounts != buffer.Length)
            {
                if (currentReadCounts > 0)
                {
                    byte[] bc = new byte[currentReadCounts];
                    Buffer.BlockCopy(buffer, 0, bc, 0, currentReadCounts);
                    return bc;
                }
                else
                {
                    return defaultarr;
                }
            }
            else
            {
                return buffer;
            }
        }

        public  void Dispose()
        {
            if (CanWriteRead)
            {
                // Cleared first so later calls fail fast and a second Dispose does nothing.
                CanWriteRead = false;
                try
                {
                    this.wrieStream.Close();
                    this.readStream.Close();
                    this.readFileStrema.Close();
                    this.writeFileStrema.Close();
                   
                }
                catch
                {
 
                }
                // Dispose runs in its own try, so each handle still gets a disposal attempt after
                // a failed Close. Every error is swallowed.
                try
                {
                    this.wrieStream.Dispose();
                    this.readStream.Dispose();
                    this.readFileStrema.Dispose();
                    this.writeFileStrema.Dispose();
                }
                catch
                {
 
                }
            }
        }
    }

}
