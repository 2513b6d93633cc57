/*
 * Keeps one open StreamWriter per terminal per day, so frequent log lines do not reopen the file
 * each time. Write finds or creates the entry for the terminal and date, opens the file on first
 * use, writes each line through the cached writer and flushes it at once. Lines that cannot be
 * written are buffered and written out first once a writer is open. Any write exception closes and
 * drops the entry, and writers idle for five minutes are closed by CheckWriteTimeOut, which runs
 * at most every two minutes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace TorsaLin.Utilities
{
    public class WriteLog2
    {
        /// <summary>
        /// Key is stored so that the idle check, which sees only the values, can remove the entry;
        /// LastWriteTime stays DateTime.MinValue until the first successful write.
        /// </summary>
        internal class WriteState
        {
            private List<string> writes = new List<string>();

            public List<string> Writes
            {
                get { return writes; }
            }

            public string Key { get; set; }

            public uint TerminalCode { get; set; }

            public string Path { get; set; }

            public StreamWriter FileStream { get; set; }

            public DateTime LastWriteTime { get; set; }
        }

        /// <summary>
        /// Keys take the form "42,yyyy-MM-dd", so a new day gives a new entry, and the previous
        /// day's writer stays open until the idle check closes it.
        /// </summary>
        internal ConcurrentDictionary<string, WriteState> dic = new ConcurrentDictionary<string, WriteState>();

        /// <summary>
        /// Set at construction, so the first idle check can run only after two minutes.
        /// </summary>
        protected DateTime LastCheckTime = System.DateTime.Now;

        public virtual void Write(uint terminalCode, string data)
        {
            var key = terminalCode + "," + DateTime.Now.ToString("yyyy-MM-dd");
            WriteState ws = null;
            dic.TryGetValue(key, out ws);
            if (ws == null)
            {
                lock (dic)
                {
                    ws = new WriteState();
                    // Fields are filled only if this call's entry was added; the file is opened
                    // after the lock, and if opening fails FileStream stays null and the fallback
                    // below takes over.
                    if (dic.TryAdd(key, ws))
                    {
                        ws.TerminalCode = terminalCode;
                        ws.Key = key;

                        ws.Path = WriteLog.LogPath(terminalCode.ToString(CultureInfo.InvariantCulture));
                    }
                }
                try
                {
                    ws.FileStream = File.AppendText(ws.Path);
                }
                catch { }

            }
            try
            {
                var content = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : " + data;
                if ( ws.FileStream == null)
                {
                    // WriteLog.Write opens, appends to and closes the untagged daily file itself,
                    // so on success the line is already written and only the cached writer is
                    // tried again.
                    if (WriteLog.Write(terminalCode, data))
                    {
                        try
                        {
                            ws.FileStream = File.AppendText(ws.Path);
                        }
                        catch { }
                    }
                    else
                    {
                        // Buffered only when both paths fail; the first call that has an open
                        // writer empties the list into the file.
                        ws.Writes.Add(content);
                    }
                }
                else
                {
                    if (ws.Writes.Count > 0)
                    {
                        foreach (var it in ws.Writes)
                        {
                            ws.FileStream.WriteLine(it);
                        }
                        ws.Writes.Clear();
                    }
                    ws.FileStream.WriteLine(content);
                    ws.FileStream.Flush();
                    ws.LastWriteTime = DateTime.Now;
                    // Tested before the call so that most writes skip it; CheckWriteTimeOut tests
                    // again because it can also be called directly.
                    if (LastCheckTime.AddMinutes(2) < DateTime.Now)
                    {
                        CheckWriteTimeOut();
                    }
                }
            }
            catch (Exception)
            {
                // Dropping the entry closes its writer, so the next call for this key reopens the
                // file; lines still in Writes go with the entry.
                Delete(key);
            }
        }

        protected void Delete(string key)
        {
            WriteState ws = null;
            dic.TryRemove(key, out ws);
            if (ws == null) return;
            try
            {
                // If FileStream was never opened, the NullReferenceException here is swallowed
                // like any other close failure.
                ws.FileStream.Close();
                ws.FileStream.Dispose();
            }
            catch
            {
            }
        }

        protected void CheckWriteTimeOut()
        {
            if (LastCheckTime.AddMinutes(2) > DateTime.Now)
            {
                return;
            }
            LastCheckTime = System.DateTime.Now;

            // Iterates a snapshot array, so entries can be removed during the loop.
            var array = dic.Values.ToArray();
            for (int i = 0; i < array.Length; i++)
            {
                var ws = array[i];
                // With a five-minute limit, a writer last used at 10:00 is closed by any check at
                // 10:05 or later.
                if (ws.LastWriteTime.AddMinutes(5) <= DateTime.Now)
                {
                    Delete(ws.Key);

                }
            }
        }
    }

    public class WriteSendLog2 : WriteLog2
    {
        public override void Write(uint terminalCode, string data)
        {
            var key = terminalCode + "," + DateTime.Now.ToString("yyyy-MM-dd");
            WriteState ws = null;
            dic.TryGetValue(key, out ws);
            if (ws == null)
            {
                lock (dic)
                {
                    ws = new WriteState();
                    if (dic.TryAdd(key, ws))
                    {
                        ws.TerminalCode = terminalCode;
                        ws.Key = key;
                        // The only difference from the base class is the Send tag, giving
                        // <date>Send.log; the fallback WriteLog.Write still writes to the untagged
                        // daily file.
                        ws.Path = WriteLog.LogPath(terminalCode.ToString(CultureInfo.InvariantCulture), "Send");
                    }
                }
                try
                {
                    ws.FileStream = File.AppendText(ws.Path);
                }
                catch
                {
                }

            }
            try
            {
                var content = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : " + data;
                if (ws.FileStream == null)
                {
                    if (WriteLog.Write(terminalCode, data))
                    {
                        try
                        {
                            ws.FileStream = File.AppendText(ws.Path);
                        }
                        catch { }
                    }
                    else
                    {
                        ws.Writes.Add(content);
                    }
                }
                else
                {
                    if (ws.Writes.Count > 0)
                    {
                        foreach (var it in ws.Writes)
                        {
                            ws.FileStream.WriteLine(it);
                        }
                        ws.Writes.Clear();
                    }
                    ws.FileStream.WriteLine(content);
                    ws.FileStream.Flush();
                    ws.LastWriteTime = DateTime.Now;
                    if (LastCheckTime.AddMinutes(2) < DateTime.Now)
                    {
                        CheckWriteTimeOut();
                    }
                }
            }
            catch (Exception)
            {
                Delete(key);
            }

        }

       
    }
}
