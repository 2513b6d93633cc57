/*
 * 远程控制台：把本程序的控制台输出逐行推送给连到 TCP 端口和 WebSocket 端口的客户端，
 * 客户端发来的每一行交给 SetReceiveCommandHandler 设置的处理方法。端口为 0 时不启动该端口。
 * WebSocket 握手请求由 TorsaLin.WebSockets 的 WebSocketHttpRequestHead 解析。
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using TorsaLin.WebSockets.Sockets;

namespace TorsaLin
{
    public static class ConsoleHelper
    {
        /// <summary>
        /// Shared by client receive threads, Broadcast and Close, and always locked. A client is
        /// added only once it can receive output: after the handshake for WebSocket, straight away
        /// for TCP.
        /// </summary>
        private static readonly List<ConsoleClient> clients = new List<ConsoleClient>();
        /// <summary>
        /// Read without a lock on every command. While it is null, commands received are ignored.
        /// </summary>
        private static Action<string> receiveCommandHandler;

        /// <summary>
        /// Does nothing when both ports are 0 or less. Otherwise it replaces Console.Out before
        /// opening listeners, so output from then on reaches connected clients.
        /// </summary>
        public static void StartConsoleStreamServer(int webSocketPort, int tcpPort)
        {
            if (webSocketPort <= 0 && tcpPort <= 0)
                return;
            // The Synchronized wrapper serialises writes from all threads. ConsoleStreamWriter
            // keeps a StringBuilder line buffer that would corrupt under concurrent writes.
            Console.SetOut(TextWriter.Synchronized(new ConsoleStreamWriter(Console.Out)));
            if (tcpPort > 0)
                Listen(tcpPort, false);
            if (webSocketPort > 0)
                Listen(webSocketPort, true);
        }

        public static void SetReceiveCommandHandler(Action<string> handler)
        {
            receiveCommandHandler = handler;
        }

        /// <summary>
        /// Listens on all interfaces. Start throws if the port is taken. The accept loop and each
        /// client's Receive run on background threads, so they do not keep the process alive.
        /// </summary>
        private static void Listen(int port, bool webSocket)
        {
            var listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = new ConsoleClient(listener.AcceptTcpClient(), webSocket);
                    new Thread(client.Receive) { IsBackground = true }.Start();
                }
            }) { IsBackground = true, Name = "远程控制台" + port }.Start();
        }

        /// <summary>
        /// Sends to a snapshot taken under the lock. Send can call Close, which removes from the
        /// list, and that would break enumeration of the live list.
        /// </summary>
        private static void Broadcast(string line)
        {
            ConsoleClient[] current;
            lock (clients)
                current = clients.ToArray();
            foreach (var client in current)
                client.Send(line);
        }

        /// <summary>
        /// TextWriter's base Write(string) and Write(char[]) end up in Write(char), so overriding
        /// Write(char) catches all output. Each char reaches the real console at once. A line is
        /// broadcast on '\n' with its '\r' trimmed, so "ab\r\n" sends "ab". Text with no final
        /// newline waits for the next '\n'.
        /// </summary>
        private class ConsoleStreamWriter : TextWriter
        {
            private readonly TextWriter console;
            private readonly StringBuilder line = new StringBuilder();

            public ConsoleStreamWriter(TextWriter console)
            {
                this.console = console;
            }

            public override Encoding Encoding
            {
                get { return console.Encoding; }
            }

            public override void Write(char value)
            {
                console.Write(value);
                if (value == '\n')
                {
                    Broadcast(line.ToString().TrimEnd('\r'));
                    line.Clear();
                }
                else
                {
                    line.Append(value);
                }
            }

            public override void Flush()
            {
                console.Flush();
            }
        }

        private class ConsoleClient
        {
            private readonly TcpClient client;
            private readonly Stream stream;
            private readonly bool webSocket;

            public ConsoleClient(TcpClient client, bool webSocket)
            {
                this.client = client;
                this.stream = client.GetStream();
                this.webSocket = webSocket;
            }

            /// <summary>
            /// TCP clients get the line plus CRLF. WebSocket clients get one unmasked text frame:
            /// 0x81 (FIN plus text opcode), then a 7-bit length, or 126 and a 16-bit big-endian
            /// length. For example, 300 bytes gives 81 7E 01 2C. The lock on the stream keeps the
            /// header and payload of concurrent broadcasts from interleaving. Any write error
            /// closes the client.
            /// </summary>
            public void Send(string line)
            {
                byte[] text = Encoding.UTF8.GetBytes(webSocket ? line : line + "\r\n");
                try
                {
                    lock (stream)
                    {
                        if (webSocket)
                        {
                            var head = new List<byte> { 0x81 };
                            if (text.Length < 126)
                                head.Add((byte)text.Length);
                            else
                            {
                                head.Add(126);
                                head.Add((byte)(text.Length >> 8));
                                head.Add((byte)text.Length);
                            }
                            stream.Write(head.ToArray(), 0, head.Count);
                        }
                        stream.Write(text, 0, text.Length);
                    }
                }
                catch (Exception)
                {
                    Close();
                }
            }

            /// <summary>
            /// Whatever ends the read loop (end of stream, a close frame, a failed handshake or an
            /// exception), the finally removes and closes the client.
            /// </summary>
            public void Receive()
            {
                try
                {
                    if (webSocket)
                    {
                        if (!Handshake())
                            return;
                        lock (clients)
                            clients.Add(this);
                        string text;
                        while ((text = ReadFrame()) != null)
                            OnCommand(text);
                    }
                    else
                    {
                        lock (clients)
                            clients.Add(this);
                        var reader = new StreamReader(stream, Encoding.UTF8);
                        string text;
                        while ((text = reader.ReadLine()) != null)
                            OnCommand(text);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Close();
                }
            }

            /// <summary>
            /// Input is trimmed and blank lines are dropped. The handler runs on this client's
            /// receive thread, so commands from different clients can run concurrently.
            /// </summary>
            private static void OnCommand(string text)
            {
                text = text.Trim();
                if (text.Length > 0 && receiveCommandHandler != null)
                    receiveCommandHandler(text);
            }

            /// <summary>
            /// Reads one byte at a time up to the blank line, so no bytes of the first frame are
            /// consumed. Each byte becomes one char. With no Sec-WebSocket-Key it returns false and
            /// the connection is closed. The accept value is the RFC 6455 SHA-1/Base64 of the key
            /// joined with the standard GUID.
            /// </summary>
            private bool Handshake()
            {
                var request = new StringBuilder();
                while (!request.ToString().EndsWith("\r\n\r\n"))
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                        return false;
                    request.Append((char)b);
                }
                var head = new WebSocketHttpRequestHead(request.ToString());
                string key = head[HeadEnum.Sec_WebSocket_Key];
                if (key == null)
                    return false;
                string accept;
                using (var sha1 = SHA1.Create())
                    accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                lock (stream)
                    stream.Write(response, 0, response.Length);
                return true;
            }

            /// <summary>
            /// 读一个客户端帧，返回文本帧的内容；连接关闭或收到关闭帧时返回 null
            /// </summary>
            private string ReadFrame()
            {
                // Loops past ping, pong, binary and continuation frames and returns only text. A
                // close frame or end of stream gives null. A length byte of 126 reads a 2-byte
                // extended length, 127 an 8-byte one, both big-endian. For example, 0xFE as the
                // second byte means masked with a 2-byte length.
                while (true)
                {
                    byte[] head = ReadBytes(2);
                    if (head == null)
                        return null;
                    int opcode = head[0] & 0x0F;
                    long length = head[1] & 0x7F;
                    if (length == 126)
                    {
                        byte[] ext = ReadBytes(2);
                        length = (ext[0] << 8) | ext[1];
                    }
                    else if (length == 127)
                    {
                        byte[] ext = ReadBytes(8);
                        length = 0;
                        foreach (byte b in ext)
                            length = (length << 8) | b;
                    }
                    byte[] mask = (head[1] & 0x80) != 0 ? ReadBytes(4) : null;
                    byte[] payload = ReadBytes((int)length);
                    if (payload == null || opcode == 0x08)
                        return null;
                    // Client frames are masked by XOR with the 4-byte key in rotation, so XOR with
                    // it again restores the payload.
                    if (mask != null)
                        for (int i = 0; i < payload.Length; i++)
                            payload[i] ^= mask[i % 4];
                    if (opcode == 0x01)
                        return Encoding.UTF8.GetString(payload);
                }
            }

            /// <summary>
            /// Stream.Read may return fewer bytes than asked for, so this loops until count is
            /// reached. It returns null if the stream ends first.
            /// </summary>
            private byte[] ReadBytes(int count)
            {
                byte[] buffer = new byte[count];
                int read = 0;
                while (read < count)
                {
                    int n = stream.Read(buffer, read, count - read);
                    if (n <= 0)
                        return null;
                    read += n;
                }
                return buffer;
            }

            /// <summary>
            /// Can run twice for one client, after a failed Send and again in Receive's finally.
            /// Removing an item that is absent leaves the list unchanged.
            /// </summary>
            private void Close()
            {
                lock (clients)
                    clients.Remove(this);
                client.Close();
            }
        }
    }
}
