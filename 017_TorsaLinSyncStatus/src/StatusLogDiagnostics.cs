/*
 * 数据同步日志：事件写入 LogProvider；收发的报文以十六进制按日追加到程序目录 logs/SyncStatus/ 下
 * （yyyy-MM-dd.log 为接收，yyyy-MM-ddSend.log 为发送），与 WriteLog2 / WriteSendLog2 的终端报文日志并列。
 */
using System;
using System.IO;
using torsaLin.Logs;
using TorsaLin.Utilities.Extension;

namespace TorsaLin.SyncStatus
{
    /// <summary>
    /// 数据同步诊断日志
    /// </summary>
    public class StatusLogDiagnostics
    {
        /// <summary>
        /// The single instance returned by Instance, created when the type is first used. Its lock
        /// is per instance, so frame logging is serialized only among callers that share this one
        /// object.
        /// </summary>
        private static readonly StatusLogDiagnostics instance = new StatusLogDiagnostics();

        /// <summary>
        /// Guards only the frame files under logs/SyncStatus. Event messages go through
        /// LogProvider, which has its own lock.
        /// </summary>
        private readonly object locker = new object();

        public static StatusLogDiagnostics Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Events go straight to the LogProvider singleton, so they reach the console and
        /// logs/yyyy-MM-dd.log, not the SyncStatus folder.
        /// </summary>
        public void Write(EventType type, string message)
        {
            LogProvider.Create().Write(type, message);
        }

        public void Write(EventType type, Exception ex)
        {
            LogProvider.Create().Write(type, ex);
        }

        /// <summary>
        /// 记录发送的报文
        /// </summary>
        /// <param name="data">报文</param>
        /// <param name="localTag">本地节点名称</param>
        public void WriteSend(byte[] data, string localTag)
        {
            WriteHex("Send", localTag, data);
        }

        /// <summary>
        /// 记录接收的报文
        /// </summary>
        /// <param name="data">报文</param>
        /// <param name="syncPoint">发来报文的同步点</param>
        public void WriteReceive(byte[] data, SyncPoint syncPoint)
        {
            // The point text joins the peer's tag name and remote address with a space. A TagName
            // still null before the peer's configuration arrives becomes an empty part in the
            // concatenation.
            WriteHex(string.Empty, syncPoint.TagName + " " + syncPoint.RemotePoint, data);
        }

        private void WriteHex(string tag, string point, byte[] data)
        {
            // The timestamp and the hex text from the ToHex extension are built before the lock is
            // taken.
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} : {2}", DateTime.Now, point, data.ToHex());
            lock (locker)
            {
                // IO and permission failures are swallowed, so a frame that cannot be written is
                // dropped without notice.
                try
                {
                    string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", "SyncStatus");
                    Directory.CreateDirectory(dir);
                    // The file name uses the date at the moment of writing, so a day change starts
                    // a new file. CreateDirectory runs on every write and does nothing once the
                    // folder exists.
                    File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + tag + ".log"), line + Environment.NewLine);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }
    }
}
