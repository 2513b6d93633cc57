/*
 * The history rows DataBuffer could not write lie in ED/*.err (BinarySerialize); this reads them
 * back for another try and deletes a file once its rows are written.
 */
using System;
using System.IO;

namespace TorsaLin.DataProvider
{
    /// <summary>
    /// 未提交成功的历史数据文件
    /// </summary>
    public class ErrorHistoryManager
    {
        private static ErrorHistoryManager _instance;

        public static ErrorHistoryManager Create()
        {
            return _instance ?? (_instance = new ErrorHistoryManager());
        }

        /// <summary>
        /// ED 下的 *.err 文件
        /// </summary>
        public string[] GetFiles()
        {
            var des = Path.Combine(Environment.UserInteractive ? Environment.CurrentDirectory : AppDomain.CurrentDomain.BaseDirectory, "ED");
            return Directory.Exists(des) ? Directory.GetFiles(des, "*.err") : new string[0];
        }

        /// <summary>
        /// 文件中的历史数据(List&lt;HistoryDataEntity&gt;)
        /// </summary>
        public object ReadHistoryError(string file)
        {
            return BinarySerialize.Create().Deserialize(file);
        }

        public void DeleteFile(string file)
        {
            File.Delete(file);
        }
    }
}
