/*
 * Extension methods that decode a byte buffer field by field. Each Read method takes the array and
 * a ref cursor, reads at the cursor and then advances it by exactly the bytes consumed, so
 * consecutive calls walk a message in order. Fixed-size numbers go through BitConverter, so they
 * use the host's byte order. Length-prefixed and fixed-length byte runs are copied out, and the
 * text readers decode such runs as UTF-8 or GBK. Two helpers convert a single byte between binary
 * and packed BCD.
 */
using System;
using System.Text;

namespace TorsaLin.Utilities.Extension
{
    /// <summary>
    /// 字节解析相关的扩展
    /// </summary>
    public static class ParseReadHelper
    {
        public static double ReadDouble(this byte[] message, ref int index)
        {
            // BitConverter throws when fewer than 8 bytes remain after index, and the cursor moves
            // only after a successful read, so a failed call leaves index where it was.
            double value = BitConverter.ToDouble(message, index);
            index += 8;
            return value;
        }

        public static int ReadInt32(this byte[] message, ref int index)
        {
            int value = BitConverter.ToInt32(message, index);
            index += 4;
            return value;
        }

        public static uint ReadUInt32(this byte[] message, ref int index)
        {
            uint value = BitConverter.ToUInt32(message, index);
            index += 4;
            return value;
        }

        public static ushort ReadUshort(this byte[] message, ref int index)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            ushort value = BitConverter.ToUInt16(message, index);
            index += 2;
            return value;
        }

        public static byte ReadByte(this byte[] message, ref int index)
        {
            // Plain array access: an index past the end throws IndexOutOfRangeException, and index
            // is not advanced.
            byte value = message[index];
            index += 1;
            return value;
        }

        public static ulong ReadUlong(this byte[] message, ref int index)
        {
            ulong value = BitConverter.ToUInt64(message, index);
            index += 8;
            return value;
        }

        public static bool ReadBool(this byte[] message, ref int index)
        {
            // Any nonzero byte reads as true.
            bool value = BitConverter.ToBoolean(message, index);
            index += 1;
            return value;
        }
        /// <summary>
        /// 读取一组包含长度信息的字节
        /// </summary>
        /// <param name="message">字节</param>
        /// <param name="index">位置</param>
        /// <param name="contentLenByte">长度所占用的字节量,默认1，最大支持2，因此内容最大长度为65535</param>
        /// <returns></returns>
        public static byte[] ReadBytesContainsLength(this byte[] message, ref int index, int contentLenByte = 1)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            // Values of 0 or below pass this check but match no case, so length stays 0 and an
            // empty array is returned without moving index.
            if (contentLenByte > 2)
                throw new NotSupportedException("最大长度不能超过2");
            int length = 0;
            switch (contentLenByte)
            {
                case 1:
                    length = message[index];
                    index++;
                    break;
                case 2:
                    // The two-byte prefix is read in host byte order, and ReadUshort also moves
                    // index past the prefix.
                    length = message.ReadUshort(ref index);
                    break;
            }
            byte[] data = new byte[length];
            // Example: bytes 03 41 42 43 at index 0 with a one-byte prefix give length 3 and data
            // 41 42 43, and index ends at 4.
            Array.Copy(message, index, data, 0, length);
            index += length;
            return data;
        }
        /// <summary>
        /// 读取一组字节，且不含长度信息，需要提供长度
        /// </summary>
        /// <param name="message">字节数组</param>
        /// <param name="index">偏移位置</param>
        /// <param name="contentLenByte">数组长度</param>
        /// <returns></returns>
        public static byte[] ReadBytes(this byte[] message, ref int index, int contentLenByte = 0)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            // The default length of 0 yields an empty array; Array.Copy throws if index plus
            // length runs past the end.
            int length = contentLenByte;
            byte[] data = new byte[length];
            Array.Copy(message, index, data, 0, length);
            index += length;
            return data;
        }

        public static string ReadUTF8(this byte[] message, ref int index, int contentLen = 0)
        {
            var bytes = message.ReadBytes(ref index, contentLen);
            if (bytes != null)
            {
                return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
            return string.Empty;
        }

        public static string ReadStringUTF8(this byte[] message, ref int index, int contentLenByte = 1)
        {
            return Encoding.UTF8.GetString(message.ReadBytesContainsLength(ref index, contentLenByte));
        }

        public static string ReadGBK(this byte[] message, ref int index, int contentLen = 0)
        {
            var bytes = message.ReadBytes(ref index, contentLen);
            if (bytes != null)
            {
                return Encoding.GetEncoding("GBK").GetString(bytes, 0, bytes.Length);
            }
            return string.Empty;
        }


        /// <summary>
        /// 转成BCD码
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static byte ConvertBCD(this byte b)
        {
            // Valid for 0 to 99 only: 45 gives high 4 and low 5 and returns 0x45, while above 99
            // the high nibble exceeds 9.
            byte high = (byte)(b / 10);
            byte low = (byte)(b % 10);
            return (byte)((high << 4) | low);
        }
        /// <summary>
        /// 将BCD码转换成字节
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static byte ConvertBCDToInt(this byte b)
        {
            // Reverses ConvertBCD: 0x45 splits into 4 and 5 and returns 45; nibbles above 9 are
            // not rejected.
            byte high = (byte)((b >> 4) & 0x0F);
            byte low = (byte)(b & 0x0F);
            return (byte)((high * 10) + low);
        }
    }
}
