/*
 * What several test classes need alike: the 68 frames of a terminal, the 0x7E frames of an API server
 * on a TCP stream (its sync handshake too), the logic registry filled as the program fills it, the
 * terminal UDP listener on a free port, and waiting for a condition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using TorsaLin.API.Protocols;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.API.Protocols.Parses;
using TorsaLin.Core.Sockets;
using TorsaLin.Protocol.Manager;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using Xunit;

namespace TorsaLin.Tests
{
    /// <summary>
    /// The 68 frames of the terminal protocol built by hand.
    /// </summary>
    internal static class TerminalFrames
    {
        /// <summary>68 L L L L 68 C A(4) A3 AFN SEQ units CS 16, L = total - 8; C 0x41 asks for a confirmation.</summary>
        public static byte[] Frame(byte c, uint terminal, byte afn, byte seq, params byte[][] units)
        {
            var f = new List<byte> { 0x68, 0, 0, 0, 0, 0x68, c };
            f.AddRange(BitConverter.GetBytes(terminal));
            f.Add(0x00);
            f.Add(afn);
            f.Add((byte)(0x70 | seq));
            foreach (var u in units)
                f.AddRange(u);
            byte[] len = BitConverter.GetBytes((ushort)(f.Count + 2 - 8));
            f[1] = f[3] = len[0];
            f[2] = f[4] = len[1];
            f.Add((byte)(f.Skip(6).Sum(b => b) % 256));
            f.Add(0x16);
            return f.ToArray();
        }

        public static byte[] Unit(ushort fn, params byte[] data)
        {
            return BitConverter.GetBytes(fn).Concat(data).ToArray();
        }

        public static byte[] Cat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        /// <summary>Unit data: byte arrays as they are, strings in ASCII, ushort and uint little-endian, other numbers as one byte.</summary>
        public static byte[] Bytes(params object[] parts)
        {
            return parts.SelectMany(p => p is byte[] ? (byte[])p : p is string ? Encoding.ASCII.GetBytes((string)p)
                : p is ushort ? BitConverter.GetBytes((ushort)p) : p is uint ? BitConverter.GetBytes((uint)p) : new[] { Convert.ToByte(p) }).ToArray();
        }

        /// <summary>The 5-byte time of AFN 0x20 (ss|mi|hh|dd|mm|yy bit-packed, ms).</summary>
        public static byte[] PackedTime(DateTime t)
        {
            int y = t.Year - 2000;
            return new[]
            {
                (byte)(t.Second | (t.Minute & 3) << 6),
                (byte)(t.Minute >> 2 | (t.Hour & 0x0F) << 4),
                (byte)(t.Hour >> 4 | t.Day << 1 | (t.Month & 3) << 6),
                (byte)(t.Month >> 2 | y << 2),
                (byte)0
            };
        }

        public static BaseUdpProtocolEntity Decode(byte[] frame)
        {
            Assert.True(frame.Check(), "bad frame " + frame.ToHex());
            return BaseUdpProtocolEntityMethod.Instance.Decompose(frame, frame.Length);
        }

        /// <summary>The time of AFN 5 F8 from <paramref name="index"/> on: BCD yy MM dd HH mm ss.</summary>
        public static DateTime BcdTime(byte[] bytes, int index)
        {
            Func<int, int> bcd = i => (bytes[index + i] >> 4) * 10 + (bytes[index + i] & 0x0F);
            return new DateTime(2000 + bcd(0), bcd(1), bcd(2), bcd(3), bcd(4), bcd(5));
        }
    }

    /// <summary>
    /// The 0x7E frames of the 012 parses on a TCP stream, as an API server speaks them to the sync server or the c-port listener.
    /// </summary>
    internal static class ApiFrames
    {
        static ApiFrames()
        {
            Registry();
        }

        /// <summary>
        /// The registry as 003 Init fills it: the entity and the parse assemblies, once, under the lock every test class takes.
        /// </summary>
        public static PluginModulesManager Registry()
        {
            var modules = PluginModulesManager.Instance;
            lock (modules)
            {
                if (!modules.BaseAssembly.Contains(typeof(Authentication).Assembly))
                {
                    modules.BaseAssembly.Add(typeof(AuthenticationEntity).Assembly);
                    modules.BaseAssembly.Add(typeof(Authentication).Assembly);
                    modules.InitFullDic();
                }
            }
            return modules;
        }

        public static void Send(NetworkStream stream, BaseTcpProtocolEntity entity)
        {
            var frame = PluginModulesManager.Instance.GetTcpParse(entity.MSGSEQ).Create(entity);
            stream.Write(frame, 0, frame.Length);
        }

        /// <summary>The next frame, decoded; what is read beyond it stays in <paramref name="buffer"/>.</summary>
        public static BaseTcpProtocolEntity Receive(NetworkStream stream, List<byte> buffer)
        {
            while (true)
            {
                int start = buffer.IndexOf(0x7E);
                int end = start < 0 ? -1 : buffer.IndexOf(0x7E, start + 1);
                if (end > start)
                {
                    byte[] message = buffer.GetRange(start, end - start + 1).ToArray().Decape();
                    buffer.RemoveRange(0, end + 1);
                    return PluginModulesManager.Instance.GetTcpParse(BitConverter.ToUInt16(message, 1)).Decompose(message);
                }
                var chunk = new byte[4096];
                int n = stream.Read(chunk, 0, chunk.Length);
                if (n == 0)
                    throw new IOException("closed");
                buffer.AddRange(chunk.Take(n));
            }
        }

        /// <summary>
        /// An API server's connection to the sync server; it stays open until the collection ends (see SyncStatusFixture.Peers).
        /// </summary>
        public static NetworkStream Connect(SyncStatusFixture sync, int timeout)
        {
            var client = new TcpClient();
            sync.Peers.Add(client);
            client.Connect(IPAddress.Loopback, SyncStatusConfigManager.Instance.Port);
            client.ReceiveTimeout = timeout;
            return client.GetStream();
        }

        /// <summary>
        /// A peer's part of the sync handshake: its config (0xA000), naming the listener the server connects back to,
        /// and the request for the server's (0xAA00).
        /// </summary>
        public static void Join(NetworkStream stream, string tagName, SyncPointType type, TcpListener reverse)
        {
            Send(stream, new SyncConfigEntity
            {
                TagName = tagName,
                IP = "127.0.0.1",
                Port = (ushort)((IPEndPoint)reverse.LocalEndpoint).Port,
                SyncPointType = (byte)type,
                Remark = "test"
            });
            Send(stream, new SyncConfigRequestEntity { TagName = tagName });
        }
    }

    internal static class TerminalServer
    {
        /// <summary>
        /// The program adds the 016 logic and 007 method assemblies to the registry (SrvRVCS.StartWork); each is added
        /// once, and the dictionaries are built again when one was added.
        /// </summary>
        public static void Register(params Assembly[] assemblies)
        {
            var manager = PluginRefrectionManager.Instance;
            lock (manager)
            {
                var added = false;
                foreach (var assembly in assemblies.Where(a => !manager.BaseAssembly.Contains(a)))
                {
                    manager.BaseAssembly.Add(assembly);
                    added = true;
                }
                if (added)
                    manager.InitFullDic();
            }
        }

        /// <summary>A terminal UDP listener of 003 on a free loopback port; returns the port.</summary>
        public static int Start(TerminalServerHelper listener)
        {
            int port;
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            listener.Init(IPAddress.Loopback, port);
            listener.Start();
            return port;
        }
    }

    internal static class Poll
    {
        /// <summary>Whether <paramref name="done"/> holds within <paramref name="seconds"/>, asked every <paramref name="interval"/> ms.</summary>
        public static bool Until(Func<bool> done, int seconds, int interval)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now >= end)
                    return false;
                Thread.Sleep(interval);
            }
            return true;
        }
    }
}
