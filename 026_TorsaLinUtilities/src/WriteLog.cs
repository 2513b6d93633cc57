/*
 * Writes per-terminal daily text logs under logs\<terminal> in the application base directory.
 * Write and WriteExecption get their path from LogPath, append one timestamped line with a
 * short-lived StreamWriter and swallow any exception; Write then returns false. LogPath creates
 * the folders first, then lets CreateText create today's file and delete the one dated exactly
 * thirty days earlier.
 */
using System;
using System.Globalization;
using System.IO;

namespace TorsaLin.Utilities
{
    public class WriteLog
    {

        public static bool Write(uint terminalCode, string data)
        {
            try
            {
                string path = LogPath(terminalCode.ToString(CultureInfo.InvariantCulture));
                StreamWriter sw = File.AppendText(path);
                // Uses a fixed yyyy-MM-dd HH:mm:ss pattern, whereas WriteExecption uses the
                // invariant culture's default format.
                sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : " + data);
                sw.Close();
                sw.Dispose();
                return true;
            }
            catch
            {
            }
            return false;
        }

        public static void WriteExecption(string content)
        {
            try
            {
                // Exception lines go to a shared folder named Pubic instead of a terminal folder.
                string path = LogPath("Pubic");
                StreamWriter sw = File.AppendText(path);
                sw.WriteLine(DateTime.Now.ToString(CultureInfo.InvariantCulture) + " 异常数据描述:" + content);
                sw.Close();
                sw.Dispose();
            }
            catch
            { }
        }

        internal static string LogPath(string terminal, string tag = null)
        {
            CreatePath(terminal);
            CreateText(terminal);
            string dts = DateTime.Now.ToString("yyyy-MM-dd");
            // For terminal 42 the path ends in \logs\42\ followed by today's yyyy-MM-dd and .log;
            // a tag such as Send is inserted just before .log.
            return tag == null ? AppDomain.CurrentDomain.BaseDirectory + "\\logs\\" + terminal + "\\" + dts + ".log" : AppDomain.CurrentDomain.BaseDirectory + "\\logs\\" + terminal + "\\" + dts + tag + ".log";
        }

        private static void CreatePath(string terminal)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "\\logs\\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            path = AppDomain.CurrentDomain.BaseDirectory + "\\logs\\" + terminal;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        private static void CreateText(string terminalCode)
        {
            DateTime dt = DateTime.Now;
            string nowDate = dt.ToString("yyyy-MM-dd");
            string logPath = AppDomain.CurrentDomain.BaseDirectory + "\\logs\\" + terminalCode + "\\";
            // Pruning runs only when today's untagged file does not exist yet, that is on the
            // first call of a day; tagged files are not created or pruned here.
            if (File.Exists(logPath + nowDate + ".log")) return;
            dt = DateTime.Now;
            // Only the single file dated exactly 30 days back is deleted; older files are not
            // looked at.
            dt = dt.AddDays(-30);
            string preDate = dt.ToString("yyyy-MM-dd");
            if (File.Exists(logPath + preDate + ".log"))
                File.Delete(logPath + preDate + ".log");
            File.CreateText(logPath + nowDate + ".log").Dispose();
        }
    }

}
