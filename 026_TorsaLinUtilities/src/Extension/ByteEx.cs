/*
 * Hex-formats byte data for logging, validates three framed binary layouts, and cuts single frames
 * out of a growing receive buffer. GetFrame and GetFramex6702Tox68 take a List<byte> that the
 * caller keeps appending to. Each call removes consumed or discarded bytes from that list in place
 * and returns one unescaped frame, or null when no frame is complete yet. The 0x7E-delimited path
 * unescapes with Decape, which reverses Escape, and the 0x68/0x16 path unescapes with
 * TcpReolacex6702tox68. CheckApi and Check2 log each rejection through LogProvider and return
 * false, while Check returns false without logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Utilities.Extension
{
    public static class ByteEx
    {
        /// <summary>
        /// 转换为16进制字符串
        /// </summary>
        /// <param name="inBytes"></param>
        /// <returns></returns>
        public static string ToHex(this byte[] inBytes)
        {
            // Writes two uppercase hex digits per byte with no separator, so {0x0A, 0xFF} gives
            // "0AFF"; an empty array gives an empty string.
            StringBuilder r = new StringBuilder("");
            foreach (byte b in inBytes)
            {
                r.AppendFormat("{0:X2}", b);
            }
            return r.ToString();
        }


        public static string ToHex(this IList<byte> bytes) {
            StringBuilder r = new StringBuilder("");
            foreach (byte b in bytes) {
                // Unlike the byte[] overload, each byte is followed by a space, so {0x0A, 0xFF}
                // gives "0A FF " with a trailing space.
                r.AppendFormat("{0:X2} ", b);
            }
            return r.ToString();

        }

        /// <summary>
        /// 检查是否是2011协议
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool Check(this byte[] message)
        {
            // Expected layout is 0x68 at offsets 0 and 5, a two-byte length at offsets 1–2, a
            // payload from offset 6, a checksum byte second to last and 0x16 last. Arrays of 8
            // bytes or fewer are rejected before any of these indexes is read.
            if (message.Length <= 8)
                return false;
            if (message[0] != 0x68)
                return false;
            if (message[5] != 0x68)
                return false;
            if (message[message.Length - 1] != 0x16)
                return false;
            // BitConverter reads the length in the host's byte order, which is low byte first on
            // little-endian machines. The frame must be exactly that many bytes plus the 8 bytes
            // of framing.
            ushort len = BitConverter.ToUInt16(message, 1);
            if (message.Length != len + 8)
                return false;
            int sum = 0;
            // The checksum is the byte sum from offset 6 up to, but not including, the checksum
            // byte, taken modulo 256; a payload of 0x80, 0x90 sums to 0x110 and gives 0x10.
            for (int i = 6; i < message.Length - 2; i++)
            {
                sum += message[i];
            }
            byte code = (byte)(sum % 0x100);
            return code == message[message.Length - 2];
        }
        /// <summary>
        /// 检查是否是数据透传协议 T 808:2013
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool CheckApi(this byte[] message)
        {
            // Each failure is logged at Warning level and returns false; from the start-byte check
            // onward, the log entry includes the full message in hex.
            if (message == null)
            {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning,"消息为空！");
                return false;
            }
            if (message.Length == 0)
            {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, "消息为空！");
                return false;
            }
            // 检查开头
            if (message[0] != 0x7e)
            {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning,"消息无开始位：" + message.ToHex());
                return false;
            }
            // 检查结尾
            if (message[message.Length - 1] != 0x7e)
            {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, "消息无结束位：" + message.ToHex());
                return false;
            }
            // Ten bytes is the smallest frame this layout accepts, and the check guarantees that
            // offsets 3 to 5 exist before they are read below.
            if (message.Length < 10)
            {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, "消息总长度不符：" + message.ToHex());
                return false;
            }
            // 检查长度
            int len = BitConverter.ToUInt16(new byte[] { message[4], (byte)(message[3] & 0x7F) }, 0);
            
            // Bytes 4 and 3 are placed low-then-high for BitConverter, so the length is read
            // big-endian from the low 15 bits, and the top bit of byte 3 is split off as a flag.
            // The body starts after 8 fixed bytes plus the field length held in byte 5.
            int start = 8;
            byte phoneLen = message[5];
            start = start + phoneLen;

            // 分包
            int sepFlag = (message[3] & 0x80) >> 7;

            // With the flag bit set, four more header bytes come before the body. For example,
            // byte 3 = 0x80, byte 4 = 0x05 and byte 5 = 6 give a length of 5 and a start of 18, so
            // the frame must be 18 + 5 + 2 = 25 bytes, the 2 being the checksum and end bytes.
            if (sepFlag == 1)
                start += 4;
            
            if (len != message.Length - start - 2)
            {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, "消息长度不正确：" + message.ToHex());
                return false;
            }
            byte[] temp = new byte[len];
            Array.Copy(message, start, temp, 0, len);
            // 检测校验和
            byte sum = temp.Aggregate((byte)0, (current, bt) => BitConverter.GetBytes(bt ^ current)[0]);
            if (sum != message[message.Length - 2])
            {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, "校验和不正确," + message.ToHex());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查是否是数据透传协议 T 809:2011
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool Check2(this byte[] message) {
            if (message == null) {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, "消息为空！");
                return false;
            }
            if (message.Length == 0) {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, "消息为空！");
                return false;
            }
            // 检查开头
            if (message[0] != 0x7e) {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, "消息无开始位：" + message.ToHex());
                return false;
            }
            // 检查结尾
            if (message[message.Length - 1] != 0x7e) {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, "消息无结束位：" + message.ToHex());
                return false;
            }
            // The checks match CheckApi, except that the minimum total length is 12 and the body
            // offset is fixed instead of read from byte 5.
            if (message.Length < 12) {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, "消息总长度不符：" + message.ToHex());
                return false;
            }
            // 检查长度
            int len = BitConverter.ToUInt16(new byte[] { message[4], (byte)(message[3] & 0x7F) }, 0);
            // The body starts at the fixed offset 11, or at 15 when bit 7 of byte 3 is set. For
            // example, a length of 4 without the flag requires exactly 11 + 4 + 2 = 17 bytes.
            int start = 11;
            // 分包
            int sepFlag = (message[3] & 0x80) >> 7;
            if (sepFlag == 1)
                start += 4;
            if (len != message.Length - start - 2) {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, "消息长度不正确：" + message.ToHex());
                return false;
            }
            byte[] temp = new byte[len];
            Array.Copy(message, start, temp, 0, len);
            // 检测校验和
            byte sum = temp.Aggregate((byte)0, (current, bt) => BitConverter.GetBytes(bt ^ current)[0]);
            if (sum != message[message.Length - 2]) {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, "校验和不正确," + message.ToHex());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取TCP缓冲数据中的一个透传协议包
        /// </summary>
        /// <param name="message">一组数据</param>
        /// <returns>返回data中的第一个透传协议数据</returns>
        public static byte[] GetFrame(this List<byte> message)
        {
            // An empty buffer returns null without logging and without changing the list.
            if (message.Count <= 0)
                return null;
            var start = -1;
            var end = -1;
            // The first 0x7E becomes the start, and the next 0x7E closes the frame. If that next
            // 0x7E directly follows the start, the pair is not taken as an empty frame and the
            // second byte becomes the new start.
            for (int i = 0; i < message.Count; i++)
            {
                if (start == -1)
                {
                    if (message[i] == 0x7E)
                    {
                        start = i;
                    }
                }
                else if (end == -1)
                {
                    if (message[i] == 0x7E)
                    {
                        end = i;
                        if (end == start + 1)
                        {
                            start = end;
                            end = -1;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            byte[] old = null;
            // A complete frame is copied out and everything through its end marker is removed. For
            // example, the buffer 01 7E 02 03 7E 04 yields 7E 02 03 7E and leaves 04 for the next
            // call.
            if (start != -1 && end != -1)
            {
                var len = end - start + 1;
                old = message.GetRange(start, len).ToArray();
                if (start > 0)
                {
                    // The logged span runs from index 0 through the start marker, so it includes
                    // the 0x7E itself.
                    List<byte> tempByte = message.GetRange(0, start + 1);
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Information, string.Format("{0},无效数据  A-{1}", 1002, tempByte.ToHex()));
                }
                message.RemoveRange(0, start + len);
            }
            else if (start == -1 && end == -1)
            {
                // When the buffer holds no 0x7E at all, the whole buffer is logged and cleared.
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Information, string.Format("{0},无效数据  B-{1}", 1002, message.ToHex()));
                message.Clear();
            }
            else if (start != -1 && end == -1)
            {
                // Only an opening marker was found, so the bytes before it are dropped and the
                // partial frame stays in the buffer for a later call to complete once more data is
                // appended.
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Information, string.Format("{0},无效数据 C-{1}", 1002, message.ToHex(0, start)));
                message.RemoveRange(0, start);
            }

            // The returned frame still carries both 0x7E markers. Because it ends in 0x7E, any
            // 0x7D inside always has a following byte, so Decape cannot return null here.
            return old == null ? null : old.Decape();
        }

        /// <summary>
        /// 获取TCP缓冲数据中的一个透传协议包
        /// </summary>
        /// <param name="message">一组数据</param>
        /// <returns>返回data中的第一个透传协议数据</returns>
        public static byte[] GetFramex6702Tox68(this List<byte> message) {
            byte[] old = null;
            if (message.Count <= 0)
                return null;
            var start = -1;
            var end = -1;
            for (int i = 0; i < message.Count; i++) {
                // Every 0x68 resets the start, so the frame begins at the last 0x68 before the
                // first 0x16 that follows one; 68 01 68 02 16 yields 68 02 16. A 0x16 seen before
                // any 0x68 is ignored.
                if (message[i] == 0x68) {
                    start = i;
                    end = -1;
                } else if (start != -1 && message[i] == 0x16) {
                    end = i;
                    break;
                }
            }
            if (start != -1 && end != -1) {
                var len = end - start + 1;
                // The frame is unescaped before it is returned, so the 0x67 pairs inside it become
                // 0x67, 0x68 or 0x16 again.
                old = message.GetRange(start, len).ToArray().TcpReolacex6702tox68();

                if (start > 0) {
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Information, string.Format("{0},无效数据  T.a-{1}", 1002, message.ToHex(0, start)));
                }
                // Removal runs through the end marker, while the log above covers only the bytes
                // before the start marker.
                message.RemoveRange(0, end + 1);
            } else if (start == -1 && end == -1) {
                // When the buffer holds no 0x68, the whole buffer is discarded.
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Information, string.Format("{0},无效数据  T.b-{1}", 1002, message.ToHex()));
                message.Clear();
            } else if (start != -1 && end == -1) {
                // An unfinished frame is kept for the next call, but once the buffer grows past
                // 8192 bytes it is logged and cleared, which caps how much an unterminated frame
                // can accumulate.
                if (message.Count> 1024 * 8) {
                    torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Information, string.Format("{0},超过缓冲区容量的无效数据  T.c-{1}", 1002, message.ToHex()));
                    message.Clear();
                }
            }
            return old;
        }


        /// <summary>
        /// 转义
        /// </summary>
        /// <param name="message">要转义的字符串</param>
        /// <returns>返回转义后的数据</returns>
        public static byte[] Decape(this byte[] message)
        {
            // Reverses Escape: 7D 01 becomes 7D and 7D 02 becomes 7E. A 0x7D followed by any other
            // byte is dropped and that next byte is then handled normally. A 0x7D in the last
            // position makes the whole result null, and a null input also returns null.
            List<byte> result = null;
            if (message != null)
            {
                result = new List<byte>(message.Length);
                for (int i = 0; i < message.Length; i++)
                {
                    if (message[i] == 0x7D)
                    {
                        if (i + 1 < message.Length)
                        {
                            if (message[i + 1] == 0x01)
                            {
                                result.Add(message[i]);
                                i++;
                            }
                            else if (message[i + 1] == 0x02)
                            {
                                result.Add(0x7e);
                                i++;
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        result.Add(message[i]);
                    }
                }
            }
            return result == null ? null : result.ToArray();
        }

        /// <summary>
        /// 转义
        /// </summary>
        /// <param name="message">要转义的字符串</param>
        /// <returns>返回转义后的数据</returns>
        public static byte[] Decape(this List<byte> message)
        {
            // Decodes a List<byte> exactly as the byte[] overload decodes an array.
            List<byte> result = null;
            if (message != null)
            {
                result = new List<byte>();
                for (int i = 0; i < message.Count; i++)
                {
                    if (message[i] == 0x7D)
                    {
                        if (i + 1 < message.Count)
                        {
                            if (message[i + 1] == 0x01)
                            {
                                result.Add(message[i]);
                                i++;
                            }
                            else if (message[i + 1] == 0x02)
                            {
                                result.Add(0x7e);
                                i++;
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        result.Add(message[i]);
                    }
                }
            }
            return result == null ? null : result.ToArray();
        }

        /// <summary>
        /// 反转义
        /// </summary>
        /// <param name="message">要转义的字符串</param>
        /// <returns>返回转义后的数据</returns>
        public static byte[] Escape(this byte[] message)
        {
            // Escapes every byte except the first and last, which are copied unchanged so that the
            // 0x7E markers survive; 7E 30 7E 7D 7E becomes 7E 30 7D 02 7D 01 7E. The +100 is only
            // an initial capacity to cover the growth from two-byte pairs.
            if (message == null)
                return null;
            List<byte> result = new List<byte>(message.Length + 100);
            result.Add(message[0]);
            for (int i = 1; i < message.Length - 1; i++)
            {
                switch (message[i])
                {
                    case 0x7D:
                        result.Add(0x7D);
                        result.Add(0x01);
                        break;
                    case 0x7E:
                        result.Add(0x7D);
                        result.Add(0x02);
                        break;
                    default:
                        result.Add(message[i]);
                        break;
                }
            }
            result.Add(message[message.Length - 1]);
            return result.ToArray();
        }

        /// <summary>
        /// 反转义
        /// </summary>
        /// <param name="message">要转义的字符串</param>
        /// <returns>返回转义后的数据</returns>
        public static byte[] Escape(this List<byte> message)
        {
            // List<byte> counterpart of the byte[] Escape, with identical output.
            if (message == null)
                return null;
            List<byte> result = new List<byte>(message.Count + 100);
            result.Add(message[0]);
            for (int i = 1; i < message.Count - 1; i++)
            {
                switch (message[i])
                {
                    case 0x7D:
                        result.Add(0x7D);
                        result.Add(0x01);
                        break;
                    case 0x7E:
                        result.Add(0x7D);
                        result.Add(0x02);
                        break;
                    default:
                        result.Add(message[i]);
                        break;
                }
            }
            result.Add(message[message.Count - 1]);
            return result.ToArray();
        }

        /// <summary>
        /// Callers holding a List&lt;byte&gt; bind to this overload rather than the
        /// IList&lt;byte&gt; one. It also appends a trailing space after each byte and returns an
        /// empty string for null.
        /// </summary>
        public static string ToHex(this List<byte> message)
        {
            if (message == null)
                return string.Empty;
            var result = new StringBuilder();
            foreach (var b in message)
            {
                result.Append(string.Format("{0:X2} ", b));
            }
            return result.ToString();
        }

        /// <summary>
        /// Formats length bytes starting at index, each followed by a space, and a range outside
        /// the list throws from the indexer. GetFrame and GetFramex6702Tox68 use it to log only the
        /// bytes before a start marker.
        /// </summary>
        public static string ToHex(this List<byte> message, int index, int length)
        {
            if (message == null)
                return string.Empty;
            var result = new StringBuilder();
            for (int i = index; i < index + length; i++)
            {
                result.Append(string.Format("{0:X2} ", message[i]));
            }
            return result.ToString();
        }

    }
}
