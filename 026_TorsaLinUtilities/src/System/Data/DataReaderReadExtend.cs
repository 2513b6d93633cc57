/*
 * Extension methods that turn the rows of an IDataReader into a List<T> by handing the reader to
 * one shared DataReaderFullHelper instance. Both methods go to the same FullListFromList call and
 * differ only in the third argument they pass.
 */
using System.Collections.Generic;

namespace System.Data {
    public static class DataReaderReadExtend {
        /// <summary>
        /// One static helper instance is created with the class and serves every call from both
        /// methods.
        /// </summary>
        static DataReaderFullHelper hepler = new DataReaderFullHelper();
        /// <summary>
        /// 使用扩展方式让IDataReader读取数据，并指定是否自动Dispose内部的Reader。
        /// 返回T集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reader"></param>
        /// <param name="autoDisposeReader">是否自动释放Reader。</param>
        /// <returns></returns>
        public static List<T> ReaderToList<T>(this IDataReader reader, bool autoDisposeReader = true) where T : new() {

            // Passes false where ReaderList passes its IgnoreCase flag, so this method has no way
            // to change that setting.
            return hepler.FullListFromList<T>(reader, autoDisposeReader, false);
        }

        /// <summary>
        /// 使用扩展方式让IDataReader读取数据，并指定是否自动Dispose内部的Reader。
        /// 返回T集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reader"></param>
        /// <param name="autoDisposeReader">是否自动释放Reader。</param>
        /// <param name="IgnoreCase">是否忽略Model中的列名和Reader中列名的大小写</param>
        /// <returns></returns>
        public static List<T> ReaderList<T>(this IDataReader reader, bool autoDisposeReader = true, bool IgnoreCase = true) where T : new() {

            // Unlike ReaderToList, this one forwards the caller's IgnoreCase value, which defaults
            // to true.
            return hepler.FullListFromList<T>(reader, autoDisposeReader, IgnoreCase);
        }
    }
}
