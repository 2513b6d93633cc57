/*
 * The disk files behind the forwarding to ApiSave sync points: one FileStreamWriteRead per point
 * (key from its tag name), under RealData/<key>/<number>.dat, with a PersistenceStatus in the
 * memory map that holds the file name and how far it has been read. Write appends to the point's
 * file, opening it first, or a file with the next number when asked to reopen (the last one was
 * sent in full and closed). Read takes bytes from the read position; advance moves CurrentIndex to
 * the new position.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;

namespace TorsaLin.Core.TerminalSend.MappedFile
{
    /// <summary>
    /// 实时数据发送持久化
    /// </summary>
    public class RealDataSendPersistence
    {
        /// <summary>
        /// 持久化文件目录
        /// </summary>
        public const string DirectoryName = "RealData";

        /// <summary>
        /// 补发任务 [键, 持久化状态]
        /// </summary>
        internal ConcurrentDictionary<string, PersistenceStatus> ReissueTasks = new ConcurrentDictionary<string, PersistenceStatus>();

        /// <summary>
        /// 同步点标识对应的键(可作目录名)
        /// </summary>
        public string GetKey(string tag)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string(tag.Select(c => invalid.Contains(c) || c == ' ' || c == ':' ? '_' : c).ToArray());
        }

        /// <summary>
        /// 写入同步点的持久化文件
        /// </summary>
        public void Write(byte[] data, string tag)
        {
            Write(data, GetKey(tag), tag, false);
        }

        /// <summary>
        /// 写入持久化文件
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="key">键</param>
        /// <param name="tag">同步点标识</param>
        /// <param name="reopen">当前文件已关闭时打开下一个文件</param>
        public void Write(byte[] data, string key, string tag, bool reopen)
        {
            var status = ReissueTasks.GetOrAdd(key, k => new PersistenceStatus { TagName = tag, Summary = k });
            lock (status)
            {
                if (status.FileReadWrite == null || !status.FileReadWrite.CanWriteRead)
                {
                    if (status.FileReadWrite != null || reopen)
                    {
                        status.FileNumber++;
                    }
                    status.DiskFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DirectoryName, key, status.FileNumber + ".dat");
                    if (File.Exists(status.DiskFileName))
                    {
                        File.Delete(status.DiskFileName);
                    }
                    status.FileReadWrite = new FileStreamWriteRead(status.DiskFileName);
                    status.CurrentIndex = 0;
                    status.IsComplated = false;
                }
                status.FileReadWrite.Write(data);
                status.LastActionTime = DateTime.Now;
            }
        }

        /// <summary>
        /// 取持久化状态
        /// </summary>
        public PersistenceStatus GetPersistenceStatus(string key)
        {
            PersistenceStatus status;
            ReissueTasks.TryGetValue(key, out status);
            return status;
        }

        /// <summary>
        /// 从读位置读取数据
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="advance">读取后记录读位置</param>
        /// <param name="len">读取长度</param>
        public byte[] Read(string key, bool advance, int len)
        {
            var status = GetPersistenceStatus(key);
            var file = status == null ? null : status.FileReadWrite;
            if (file == null || !file.CanWriteRead)
            {
                return new byte[0];
            }
            var bytes = file.Read(len);
            if (advance)
            {
                status.CurrentIndex = file.CurrentRead;
                status.LastActionTime = DateTime.Now;
            }
            return bytes;
        }
    }
}
