/*
 * Saves lists of HistoryDataEntity to timestamped files in an "ED" folder and reads them back.
 * Serialize uses CreateSerialize to turn each entity into a record: a two-byte length prefix
 * followed by BinaryFormatter output. It writes the records in list order to a new file named by
 * GetErrorPath. The public Deserialize walks the same layout, reading each prefix and then that
 * many bytes, and passes them to the private Deserialize overload. Failures in either public
 * method are logged as critical with code 1001 instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using TorsaLin.Entities.DataEntities;
using torsaLin.Logs;

namespace TorsaLin.DataProvider
{
    /// <summary>
    /// 二进制序列化信息
    /// </summary>
    [Serializable]
    internal class BinarySerialize
    {
        /// <summary>
        /// 成员
        /// </summary>
        private static BinarySerialize _instance;

        /// <summary>
        /// 创建实例
        /// </summary>
        /// <returns></returns>
        public static BinarySerialize Create()
        {
            // Hands back the one stored instance, creating it on the first call; later calls get
            // the same object.
            if (_instance == null)
                if (_instance == null)
                    _instance = new BinarySerialize();
            return _instance;
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <param name="objs"></param>
        /// <param name="name">表名</param>
        /// <returns></returns>
        public bool Serialize(IList<HistoryDataEntity> objs,string name)
        {
            // flag stays false unless the whole loop completes; null or empty input returns false
            // before any file is created.
            var flag = false;
            //验证
            if (objs == null) return false;
            if (objs.Count == 0) return false;

            try
            {
                // FileMode.CreateNew throws if a file with this path already exists; the catch
                // below turns that into a false result.
                using (var fso = new FileStream(GetErrorPath(name), FileMode.CreateNew))
                using (var fw = new BinaryWriter(fso))
                {
                    foreach (var entity in objs)
                    {
                        var s = CreateSerialize(entity);
                        // Records are written back to back with no separator, so the length prefix
                        // inside each record is the only thing Deserialize can use to find the
                        // boundaries.
                        fw.Write(s, 0, s.Length);
                        fw.Flush();
                    }
                    fw.Close();
                    fso.Close();
                    fso.Dispose();
                }
                flag = true;
            }
            catch (Exception ex)
            {
                // A file created before the failure is not deleted, so a partly written file can
                // remain on disk.
                LogProvider.Create().Write(EventType.Critical, string.Format("{0},序列化失败，异常描述:{1},异常信息:{2}", 1001, ex.Message, ex.GetBaseException().StackTrace));
            }
            return flag;
        }

        /// <summary>
        /// 创建序列关系
        /// </summary>
        /// <returns></returns>
        private byte[] CreateSerialize(HistoryDataEntity eo)
        {
            using (var ms = new MemoryStream())
            {
             var b = new BinaryFormatter ();
                b.Serialize(ms, eo);
                ms.Position = 0;
                // The array is two bytes larger than the serialized data, and the data is read in
                // at offset 2 to leave room for the prefix. For example, 300 serialized bytes give
                // a 302-byte array with prefix 300.
                var read = new byte[ms.Length + 2];
                ms.Read(read, 2, read.Length - 2);
                ms.Close();
                //查询到当前长度
                var length =(ushort)(read.Length-2);
                // BitConverter uses the machine's byte order, and Deserialize reads the prefix
                // back with ToUInt16 in that same order.
                var lenBytes = BitConverter.GetBytes(length);
                Array.Copy(lenBytes, 0, read, 0, 2);
                return read;
            }
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="errorFile"></param>
        /// <returns></returns>
        public IList<HistoryDataEntity> Deserialize(string errorFile)
        {
            // A missing or empty file gives null. A failure partway through gives the entities
            // decoded up to that point.
            if (!File.Exists(errorFile)) return null;
            FileStream fso =null;
            var entities = new List<HistoryDataEntity>();
            try
            {
                fso=File.OpenRead(errorFile);

                var read = new byte[2];
                var index = 0;
                var length = fso.Length;
                if (length <= 0)
                {
                    fso.Dispose();
                    return null;
                }
                // length counts the bytes not yet consumed, and each pass consumes a 2-byte prefix
                // plus l payload bytes. For example, a 454-byte file with prefixes 300 and 150
                // moves index to 302 and then 454, leaving length at 152 and then 0.
                while (length > 0)
                {
                    fso.Position = index;
                    fso.Read(read,0,read.Length);
                    var l = BitConverter.ToUInt16(read, 0);
                    index += 2;
                    fso.Position = index;
                    var eb = new byte[l];
                    fso.Read(eb,0,eb.Length);
                    //反序列化
                    var entity = Deserialize(eb) as HistoryDataEntity;
                    // A payload that decodes to some other type is skipped, but index still moves
                    // past it.
                    if (entity!=null) 
                        entities.Add(entity);
                    index += l;
                    length -= (l + 2);
                }
                fso.Close();
                fso.Dispose();
            }
            catch (Exception ex)
            {
                if (fso!=null)
                {
                    fso.Close();
                    fso.Dispose();
                }
                LogProvider.Create().Write(EventType.Critical, string.Format("{0},反序列化失败，异常描述:{1},异常信息:{2}", 1001, ex.Message, ex.GetBaseException().StackTrace));
            }
            return entities;
        }

        /// <summary>
        /// 读取数据长度
        /// </summary>
        /// <param name="fso"></param>
        /// <param name="index"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private byte[] ReadData(Stream fso, int index, int length)
        {
            var s = new byte[length];
            fso.Read(s, index, length);
            return s;
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="read"></param>
        /// <returns></returns>
        private object Deserialize(byte[] read)
        {
            using (var ms = new MemoryStream(read) {Position = 0})
            {
                try
                {
                    var b = new BinaryFormatter();
                    // An exception here propagates to the public Deserialize, which logs it and
                    // stops reading further records.
                    var obj = b.Deserialize(ms);
                    ms.Close();
                    return obj;
                }
                finally
                {
                    ms?.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取异常文件路径
        /// </summary>
        /// <returns></returns>
        private string GetErrorPath(string name)
        {
            // Interactive processes use the current directory and others use the application base
            // directory; files go in its ED subfolder.
            var des = Environment.UserInteractive ? Environment.CurrentDirectory : AppDomain.CurrentDomain.BaseDirectory;
            des += "\\ED\\";
            if (!Directory.Exists(des))
            {
                // The directory is checked again after taking the lock, so concurrent callers on
                // this instance do not both try to create it.
                lock (this)
                {
                    if (!Directory.Exists(des))
                        Directory.CreateDirectory(des);
                }

            }
            // The file name is the table name, an underscore, the local time to the millisecond in
            // yyyyMMddHHmmssfff form, and ".err".
            var path = des + name+"_"+DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".err";
            return path;
        } 
    }

}
