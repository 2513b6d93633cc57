/*
 * Converts coordinates to and from a packed decimal form in which each byte holds two decimal
 * digits. DoubleToBin turns one value into 5 bytes: 3 integer digits and 7 fractional digits.
 * ToCoords and ReadCoords decode 10-byte pairs, longitude then latitude, in that layout. ToCoords
 * decodes every whole pair after an offset, and ReadCoords decodes a count that is either read
 * from the array or passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorsaLin.API.Protocols.Entitys;

namespace TorsaLin.API.Protocols.Parses
{
    public static class CoordConvert
    {
        /// <summary>
        /// double数据转5个字节9个位
        /// </summary>
        /// <param name="input">数值量</param>
        /// <returns></returns>
        public static byte[] DoubleToBin(this double input)
        {
            List<byte> list = new List<byte>();
            // Left-pads to three integer digits, drops the point, then cuts or right-pads to ten
            // digits. For example, 23.5 becomes "0235000000" and packs to 02 35 00 00 00, and
            // 116.3974 packs to 11 63 97 40 00.
            string s = input.ToString(System.Globalization.CultureInfo.InvariantCulture);
            int index = s.IndexOf('.');
            if (index < 0)
                index = s.Length;
            for (int i = 0; i < 3 - index; i++)
            {
                s = "0" + s;
            }
            s = s.Replace(".", "");
            index = s.Length;
            // Digits past the tenth, that is beyond the seventh decimal place, are cut off, not
            // rounded.
            if (s.Length > 10)
            {
                s = s.Substring(0, 10);
            }
            else
            {
                for (int i = 0; i < 10 - index; i++)
                {
                    s += "0";
                }
            }
            char[] c = s.ToCharArray();
            int n = 0;
            for (int i = 0; i < c.Length; i += 2)
            {
                // Each digit pair becomes one byte, with the first digit in the upper nibble.
                n = int.Parse(c[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
                n <<= 4;
                n |= int.Parse(c[i + 1].ToString(System.Globalization.CultureInfo.InvariantCulture));
                list.Add(BitConverter.GetBytes(n)[0]);
            }
            byte[] b = list.ToArray();
            list.Clear();
            list = null;

            return b;
        }

        /// <param name="message">消息体</param>
        /// <param name="offset">消息体起始偏移量</param>
        /// <returns></returns>
        public static List<Coordinate> ToCoords(byte[] message, int offset)
        {
            List<Coordinate> coordinates = new List<Coordinate>();
            // Each pair takes ten bytes, so a tail shorter than ten bytes is ignored. A negative
            // offset returns an empty list.
            for (int i = offset; i >= 0 && i + 10 <= message.Length; i += 10)
            {
                Coordinate coord = new Coordinate();

                // Only bits 4–5 of the first byte feed the hundreds digit, so hundreds run 0–3.
                // The low nibble is tens, the next byte holds units and tenths, and the remaining
                // nibbles carry decimals down to 0.0000001. For example, 11 63 97 40 00 decodes to
                // 116.3974.
                double d = ((message[i] & 0x30) >> 4) * 100;
                d += (message[i] & 0x0F) * 10;
                d += (message[i + 1] >> 4);
                d += (message[i + 1] & 0x0F) * 0.1;
                d += (message[i + 2] >> 4) * 0.01;
                d += (message[i + 2] & 0x0F) * 0.001;
                d += (message[i + 3] >> 4) * 0.0001;
                d += (message[i + 3] & 0x0F) * 0.00001;
                d += (message[i + 4] >> 4) * 0.000001;
                d += (message[i + 4] & 0x0F) * 0.0000001;
                coord.Longitude = d;

                // Latitude is decoded from bytes 5–9 in the same way.
                d = ((message[i + 5] & 0x30) >> 4) * 100;
                d += (message[i + 5] & 0x0F) * 10;
                d += (message[i + 6] >> 4);
                d += (message[i + 6] & 0x0F) * 0.1;
                d += (message[i + 7] >> 4) * 0.01;
                d += (message[i + 7] & 0x0F) * 0.001;
                d += (message[i + 8] >> 4) * 0.0001;
                d += (message[i + 8] & 0x0F) * 0.00001;
                d += (message[i + 9] >> 4) * 0.000001;
                d += (message[i + 9] & 0x0F) * 0.0000001;
                coord.Latitude = d;

                coordinates.Add(coord);
            }
            return coordinates;
        }

        /// <summary>
        /// 读取偏移指定位置的坐标
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="offset"></param>
        /// <param name="arrLen"></param>
        /// <returns></returns>
        public static List<Coordinate> ReadCoords(byte[] arr, int offset, int arrLen = 0)
        {
            byte cLen = 0;

            // An arrLen of 0 means the count is the byte at offset, and reading starts just after
            // it. Any other arrLen is cut to a byte, so 300 becomes 44.
            if (arrLen == 0)
            {
                if (offset < 0 || offset >= arr.Length)
                    return new List<Coordinate>();
                cLen = arr[offset++];
            }
            else
            {
                cLen = (byte)arrLen;
            }
            List<Coordinate> coords = new List<Coordinate>(cLen);
            int start = offset;
            // Stops early when fewer than ten bytes remain, so the list can hold fewer entries
            // than the count.
            for (int i = 0; i < cLen && start >= 0 && start + 10 <= arr.Length; i++)
            {
                coords.Add(new Coordinate());
                var kk = coords[i];
                var k = kk;
                //经度
                double d = ((arr[start] & 0x30) >> 4) * 100;
                d += (arr[start] & 0x0F) * 10;
                d += (arr[start + 1] >> 4);
                d += (arr[start + 1] & 0x0F) * 0.1;
                d += (arr[start + 2] >> 4) * 0.01;
                d += (arr[start + 2] & 0x0F) * 0.001;
                d += (arr[start + 3] >> 4) * 0.0001;
                d += (arr[start + 3] & 0x0F) * 0.00001;
                d += (arr[start + 4] >> 4) * 0.000001;
                d += (arr[start + 4] & 0x0F) * 0.0000001;
                k.Longitude= d;

                //纬度
                d = ((arr[start + 5] & 0x30) >> 4) * 100;
                d += (arr[start + 5] & 0x0F) * 10;
                d += (arr[start + 6] >> 4);
                d += (arr[start + 6] & 0x0F) * 0.1;
                d += (arr[start + 7] >> 4) * 0.01;
                d += (arr[start + 7] & 0x0F) * 0.001;
                d += (arr[start + 8] >> 4) * 0.0001;
                d += (arr[start + 8] & 0x0F) * 0.00001;
                d += (arr[start + 9] >> 4) * 0.000001;
                d += (arr[start + 9] & 0x0F) * 0.0000001;
                k.Latitude= d;
                // Moves on to the next ten-byte pair.
                start += 10;
            }
            return coords;
        }
    }
}
