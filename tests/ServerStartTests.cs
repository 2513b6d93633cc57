/*
 * Runs the built main program as a separate process and checks it only from outside. The first
 * test starts it under mono with stdin and stdout redirected, then drives it through its TCP
 * console, its WebSocket console and its local console. The second test starts it detached under
 * mono-service and ends it with kill. PrepareDatabase builds the database file from torsalin.sql
 * only when the file is missing, Start launches a process in the program's folder, Listening
 * retries a TCP connect, and ReadUntil gathers stream text until some marker appears. Both tests
 * wait for port 8080 to accept a connection before probing, and both kill any server still running
 * in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Oracle.DataAccess.Client;
using Xunit;

namespace TorsaLin.Tests
{
    /// <summary>
    /// The main server (006 TorsaLin.exe) started from its own output folder, as the README says: as a console program
    /// and under mono-service. It listens on the ports of its shipped IniFiles/options.conf.
    /// </summary>
    // 与进程内的同步服务同属一个集合：它先占用 PortRange 的第一个端口，程序取下一个
    [Collection("SyncPointManager")]
    public class ServerStartTests
    {
        /// <summary>
        /// Three levels up from the test output folder, then the program's Debug build folder; the
        /// program runs with this as its working directory.
        /// </summary>
        private static readonly string ProgramDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "006_TorsaLin", "bin", "Debug"));

        private static void PrepareDatabase()
        {
            var db = Path.Combine(ProgramDir, "IniFiles", "torsalin.db");
            // An existing file is reused as it is, so the script runs only once per output folder.
            if (File.Exists(db))
                return;
            using (var connection = new OracleConnection("Data Source=" + db))
            {
                connection.Open();
                new OracleCommand(File.ReadAllText(Path.Combine(ProgramDir, "IniFiles", "torsalin.sql")), connection).ExecuteNonQuery();
            }
        }

        private static Process Start(string file, string arguments, bool redirect)
        {
            var info = new ProcessStartInfo(file, arguments)
            {
                WorkingDirectory = ProgramDir,
                UseShellExecute = false,
                RedirectStandardInput = redirect,
                RedirectStandardOutput = redirect,
            };
            // Mono's MONO_IOMAP=all makes file lookups ignore case and accept backslashes, for the
            // child process only.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        private static bool Listening(int port)
        {
            return Poll.Until(() =>
            {
                try
                {
                    // An accepted connection is closed at once; a refused one counts as not
                    // listening yet.
                    using (new TcpClient("127.0.0.1", port))
                        return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }, 120, 500);
        }

        private static string ReadUntil(Func<string> read, string text)
        {
            var all = new StringBuilder();
            // Stops after 10 seconds even if the text never came; the caller's Assert.Contains
            // then fails on what was gathered. The 1 s read timeout surfaces as an IOException,
            // which is ignored so the loop reads again.
            var deadline = DateTime.Now.AddSeconds(10);
            while (DateTime.Now < deadline && !all.ToString().Contains(text))
            {
                try
                {
                    all.Append(read());
                }
                catch (IOException)
                {
                }
            }
            return all.ToString();
        }

        [Fact]
        public void ConsoleTakesCommandsLocallyAndFromRemoteConsoles()
        {
            PrepareDatabase();
            using (var server = Start("mono", "TorsaLin.exe", true))
            {
                var output = new StringBuilder();
                // Output lines arrive on another thread, so appends and the later ToString calls
                // lock the same builder.
                server.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                server.BeginOutputReadLine();
                try
                {
                    Assert.True(Listening(8080), "the HTTP listener, started last");

                    // TCP remote console: a command runs, close is refused
                    using (var tcp = new TcpClient("127.0.0.1", 60091))
                    {
                        var stream = tcp.GetStream();
                        stream.ReadTimeout = 1000;
                        var buffer = new byte[65536];
                        Func<string> read = () => Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                        // 7 is the byte count of "debug\r\n"; the same holds for "close\r\n"
                        // below.
                        stream.Write(Encoding.UTF8.GetBytes("debug\r\n"), 0, 7);
                        // This remote debug turns debug mode on, so the later local debug is
                        // expected to turn it off.
                        Assert.Contains("调试模式:开启", ReadUntil(read, "调试模式:开启"));
                        stream.Write(Encoding.UTF8.GetBytes("close\r\n"), 0, 7);
                        // A remote close is answered with a refusal and the program keeps running,
                        // which the console steps below rely on.
                        Assert.Contains("不能远程关闭", ReadUntil(read, "不能远程关闭"));
                    }

                    // WebSocket remote console: handshake, then an unknown command lists the commands
                    using (var ws = new TcpClient("127.0.0.1", 60090))
                    {
                        var stream = ws.GetStream();
                        stream.ReadTimeout = 1000;
                        string key = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                        var request = Encoding.ASCII.GetBytes("GET / HTTP/1.1\r\nHost: 127.0.0.1\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Key: " + key + "\r\nSec-WebSocket-Version: 13\r\n\r\n");
                        stream.Write(request, 0, request.Length);
                        var buffer = new byte[65536];
                        Func<string> read = () => Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                        string accept;
                        using (var sha1 = SHA1.Create())
                            accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                        Assert.Contains("Sec-WebSocket-Accept: " + accept, ReadUntil(read, "\r\n\r\n"));
                        byte[] mask = { 1, 2, 3, 4 };
                        // 0x81 marks a final text frame, and 0x80 | 4 sets the mask bit with a
                        // payload length of 4. Client frames must be masked, so each byte is XORed
                        // with mask[i % 4].
                        var frame = new List<byte> { 0x81, 0x80 | 4 };
                        frame.AddRange(mask);
                        frame.AddRange(Encoding.UTF8.GetBytes("help").Select((b, i) => (byte)(b ^ mask[i % 4])));
                        stream.Write(frame.ToArray(), 0, frame.Count);
                        // Reads until the last command of the list shows up, then checks close is
                        // listed.
                        Assert.Contains("指令:close", ReadUntil(read, "指令:debug"));
                    }

                    // local console: the command runs, close stops the program
                    server.StandardInput.WriteLine("debug");
                    Poll.Until(() => output.ToString().Contains("调试模式:关闭"), 10, 100);
                    Assert.Contains("调试模式:关闭", output.ToString());
                    server.StandardInput.WriteLine("close");
                    Assert.True(server.WaitForExit(30000), "close ends the program");
                    // Exit code 0 after a local close.
                    Assert.Equal(0, server.ExitCode);
                }
                finally
                {
                    if (!server.HasExited)
                        server.Kill();
                }
            }
        }

        [Fact]
        public void MonoServiceStartsAndStopsTheServer()
        {
            PrepareDatabase();
            // A unique temp path, so parallel or repeated runs don't share a lock. mono-service
            // writes the service's process id into it, and the test reads it below.
            string lockFile = Path.Combine(Path.GetTempPath(), "torsalin-test-" + Guid.NewGuid() + ".lock");
            using (var host = Start("mono-service", "-l:" + lockFile + " -d:" + ProgramDir + " TorsaLin.exe", false))
                host.WaitForExit();
            Process service = null;
            try
            {
                Assert.True(Listening(8080), "the HTTP listener, started last, under mono-service");
                service = Process.GetProcessById(int.Parse(File.ReadAllText(lockFile).Trim()));
                // kill sends SIGTERM by default, which mono-service handles as a stop.
                Process.Start("kill", service.Id.ToString()).WaitForExit();
                // not a child of this process: Mono's WaitForExit does not wait for it
                Poll.Until(() => !Directory.Exists("/proc/" + service.Id), 90, 500);
                // its listeners go with it (60016 lies in Linux's ephemeral range: a probe there can meet another socket)
                Assert.False(Directory.Exists("/proc/" + service.Id), "the service stops and its process ends");
            }
            finally
            {
                if (service != null && Directory.Exists("/proc/" + service.Id))
                    service.Kill();
                File.Delete(lockFile);
            }
        }
    }
}
