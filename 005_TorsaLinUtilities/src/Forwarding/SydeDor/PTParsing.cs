/*
 * Builds and reads frames of a binary protocol. CreateMessageHeader writes the two-byte header, a
 * zero length placeholder, the version, the sequence number and the command. The caller then
 * appends the body, and CreateMessageEndless adds a trailing byte, has Check overwrite it with the
 * additive checksum, and patches the length at index 2. The remaining helpers encode or decode
 * individual fields: times, zero-padded decimal strings, coordinates, VINs and plates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaLin.Utilities.Extension;

namespace TorsaLin.Utilities.Forwarding.SydeDor
{
    public class PTParsing
    {
        /// <summary>
        /// 创建生成报文的固定帧头
        /// </summary>
        /// <param name="buffer">报文内容容器</param>
        /// <param name="entity">报文内容实体</param>
        public virtual void CreateMessageHeader(ref List<byte> buffer, PT_BaseProtocolEntity entity)
        {
            //帧头
            buffer.AddRange(entity.Header);
            //消息长度
            buffer.Add(0x00);
            //版本号
            buffer.Add(entity.Version);
            //消息流水号
            buffer.Add(entity.Seq);
            //命令类型
            buffer.Add((byte)entity.CommanType);
        }
        /// <summary>
        /// 生成报文最后部分，报文长度等
        /// </summary>
        /// <param name="buffer">报文内容容器</param>
        /// <param name="entity">报文内容实体</param>
        public virtual void CreateMessageEndless(ref List<byte> buffer, PT_BaseProtocolEntity entity)
        {
            //保留字
            buffer.Add(0x00);
            //消息校验,指消息长度到保留字段的异或值
            Check(ref  buffer);
            // Example: a 6-byte header plus a 10-byte body plus the trailing byte gives 17 bytes,
            // so length is 13. The length is written after the checksum and lies outside its
            // range. Convert.ToByte throws OverflowException when the frame exceeds 259 bytes.
            var length = buffer.Count - 4;
            var b = Convert.ToByte(length);
            buffer[2] = b;

        }
        /// <summary>
        /// Starting at index, skips the header and length bytes and the version, then reads the
        /// sequence at index+4 and the command at index+5. Index is left just past the command, for
        /// example 0 becomes 6.
        /// </summary>
        public void ParsingMessageHeader(ref PT_BaseProtocolEntity entity, ref int index, byte[] message)
        {
            index = index + 3;
            //版本号
            index = index + 1;
            entity.Seq = message[index];
            //命令类型
            index = index + 1;
            entity.CommanType = (PT_CommandType)message[index];
            index = index + 1;
        }


        /// <summary>
        /// 计算报文检验值
        /// </summary>
        /// <param name="message">报文内容容器</param>
        /// <returns>校验和</returns>
        public byte Check(ref List<byte> message)
        {
            // Sums bytes from index 5 (the command) up to the byte before the last, keeping only
            // the low byte (on little-endian platforms). For example, 0x80 + 0x90 gives 0x10. The
            // frame needs at least six bytes.
            var sum = message[5];
            for (var i = 6; i < message.Count - 1; i++)
                sum = BitConverter.GetBytes((sum + message[i]))[0];
            message[message.Count - 1] = sum;
            return sum;
        }


        /// <summary>
        /// 返回时间
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public IEnumerable<byte> ReturnTime(DateTime dateTime)
        {
            var buffer = new List<byte>(6);
            // The six values are plain binary, not BCD, and the year is reduced to two digits.
            var b = Convert.ToByte(dateTime.Year % 100);
            buffer.Add(b);
            var b1 = Convert.ToByte(dateTime.Month);
            buffer.Add(b1);
            var b2 = Convert.ToByte(dateTime.Day);
            buffer.Add(b2);
            var b3 = Convert.ToByte(dateTime.Hour);
            buffer.Add(b3);
            var b4 = Convert.ToByte(dateTime.Minute);
            buffer.Add(b4);
            var b5 = Convert.ToByte(dateTime.Second);
            buffer.Add(b5);
            return buffer.ToArray();
        }
        /// <summary>
        /// 返回字节
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public IEnumerable<byte> ReturnBytes(string obj, int length)
        {
            var buffer = new List<byte>(length);
            var sb = new StringBuilder();
            // Left-pads with '0' to 2*length characters, then parses each pair as a decimal
            // number. For example, "123" with length 2 becomes "0123", giving bytes 1 and 23.
            // Input longer than 2*length throws, and non-digit pairs make Convert.ToByte throw
            // FormatException.
            var s = length * 2 - obj.Length;
            if (s < 0)
                throw new Exception("数据长度不正确");
            for (var i = 0; i < s; i++)
                sb.Append("0");
            sb.Append(obj);
            var ob = sb.ToString();
            for (var i = 0; i < length; i++)
            {
                var s1 = ob.Substring(2 * i, 2);
                var b2 = Convert.ToByte(s1);
                buffer.Add(b2);
            }
            return buffer;
        }

        /// <summary>
        /// Splits degrees into whole degrees, whole minutes, hundredths of a minute and the next
        /// two decimal digits. For example, 116.515625 gives 116, 30, 93, 75. Negative input throws
        /// OverflowException from Convert.ToByte.
        /// </summary>
        public IEnumerable<byte> ReturnCoordinate(double longitude)
        {
            var buffer = new List<byte>(4);
            var i = (int)longitude;
            buffer.Add(Convert.ToByte(i));

            var d = ((longitude - i) * 60);
            i = (int)d;
            buffer.Add(Convert.ToByte(i));
            d = d - i;
            i = (int)(d * 100);
            buffer.Add(Convert.ToByte(i));
            i = (int)(d * 10000) % 100;
            buffer.Add(Convert.ToByte(i));
            return buffer.ToArray();
        }
        public string ParsingVinNo(byte[] message, int index, int len)
        {
            string s = Encoding.ASCII.GetString(message, index, len);
            // Strips all leading '0' characters, undoing the padding added by CreateVinNo, and
            // lowercases the result.
            return System.Text.RegularExpressions.Regex.Replace(s, "^0+", "").ToLower();
        }

        public byte[] CreateVinNo(string vinNo)
        {
            // Left-pads with '0' to 17 characters; a VIN longer than 17 makes Substring throw
            // ArgumentOutOfRangeException.
            return ("00000000000000000".Substring(0, 17 - vinNo.Length) + vinNo).ToAscii();
        }
        public byte[] CreateLicensePlate(string licensePlate)
        {
            var bytes = licensePlate.ToGb2312();
            // Encodings shorter than 8 bytes are right-aligned in an 8-byte array padded with zero
            // bytes; longer ones are returned unchanged.
            if (8 - bytes.Length > 0)
            {
                var newbytes = new byte[8];
                Array.Copy(bytes, 0, newbytes, 8 - bytes.Length, bytes.Length);
                bytes = newbytes;
            }
            return bytes;
        }
        public string ParsingLicensePlate(byte[] message, int index, int len)
        {
            var s = System.Text.Encoding.GetEncoding("GB2312").GetString(message, index, len);
            // Removes leading '0' characters and NUL characters, which matches the zero-byte
            // padding from CreateLicensePlate.
            return System.Text.RegularExpressions.Regex.Replace(s, @"^[0\x00]+", "").ToLower();
        }
    }
}
