/*
 * 日志：每行带时间和类型，写到控制台，并追加到程序目录下 logs/ 中按日期命名的文件。
 * 不读 CoreConfig（CoreConfig 的构造函数自己会写日志）。
 */
using System;
using System.IO;

namespace torsaLin.Logs
{
    /// <summary>
    /// Members take the values 0 onward in order. The log line shows the member name, not its
    /// value.
    /// </summary>
    public enum EventType
    {
        Error, Warning, Information, Fail, Exception, Info, Debug, SystemError, ERROR, Critical,
        WARN, DEBUG, Warn, Failure, note, error, Warring, WARNING, M_INFO, M_ERROR, System, Success, INFORMATION
    }

    public class LogProvider
    {
        static readonly LogProvider instance = new LogProvider();
        /// <summary>
        /// Static and shared, so console writes and file appends from all threads go out one line
        /// at a time.
        /// </summary>
        static readonly object locker = new object();

        public static LogProvider Create()
        {
            return instance;
        }

        public void Write(EventType type, string message)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, type, message);
            lock (locker)
            {
                // The console write is outside the try, so its exceptions reach the caller.
                Console.WriteLine(line);
                try
                {
                    string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
                    Directory.CreateDirectory(dir);
                    // The day's file is named from the time of writing. IO and permission errors
                    // are swallowed, and the line then appears only on the console.
                    File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), line + Environment.NewLine);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }

        public void Write(EventType type, Exception ex)
        {
            // A null exception is logged with an empty message.
            Write(type, ex == null ? "" : ex.ToString());
        }
    }
}
