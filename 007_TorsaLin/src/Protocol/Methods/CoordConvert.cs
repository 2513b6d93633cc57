/*
 * Reads a run of packed coordinates from a byte array. Each coordinate is ten bytes of BCD digits
 * giving longitude and latitude directly in decimal degrees with seven decimal places. The pairs
 * are appended to a new list in the order they appear.
 */
using System.Collections.Generic;
using TorsaLin.Entities.UnitEntities;

namespace TorsaLin.Protocol.Methods
{
    public class CoordConvert
    {
        /// <summary>
        /// 经纬度读取 模拟量 具体格式请查看 TorsaLin.Document/通用化/模拟量类型以及具体定义.md
        /// </summary>
        /// <param name="arr"></param>
        public static List<Coordinate> ReadCoords(byte[] arr, int offset, int arrLen = 0)
        {
            // With arrLen 0, the count is read from arr[offset] and the pairs start after it. A
            // nonzero arrLen is cast to byte, so 300 becomes 44. An array that is too short throws
            // IndexOutOfRangeException partway through.
            byte length = 0;
            if (arrLen == 0)
            {
                length = arr[offset++];
            }
            else
            {
                length = (byte)arrLen;
            }
            List<Coordinate> result = new List<Coordinate>(length);
            int index = offset;

            for (int i = 0; i < length; i++)
            {
                Coordinate cor = new Coordinate();
                double lon = 0;
                // Bits 4-5 give the hundreds and the low nibble the tens, then eight nibbles run
                // from units down to seven decimals, with no minutes conversion. For example, 0x11
                // 0x63 0x04 0x56 0x78 gives 116.3045678.
                lon = ((arr[index] & 0X30) >> 4) * 100;
                lon += (arr[index] & 0X0F) * 10;
                lon += (arr[index + 1] >> 4);
                lon += (arr[index + 1] & 0X0F) * 0.1;
                lon += (arr[index + 2] >> 4) * 0.01;
                lon += (arr[index + 2] & 0X0F) * 0.001;
                lon += (arr[index + 3] >> 4) * 0.0001;
                lon += (arr[index + 3] & 0X0F) * 0.00001;
                lon += (arr[index + 4] >> 4) * 0.000001;
                lon += (arr[index + 4] & 0X0F) * 0.0000001;
                // For the top two bits, 1 negates longitude here, while for latitude at byte 5 a
                // value of 0 negates it.
                int lonemi = (arr[index] >> 6);
                if (lonemi == 1)
                {
                    lon = -lon;
                }
                cor.Longitude = lon;
                double lat = 0;
                lat = ((arr[index + 5] & 0X30) >> 4) * 100;
                lat += (arr[index + 5] & 0X0F) * 10;
                lat += (arr[index + 6] >> 4);
                lat += (arr[index + 6] & 0X0F) * 0.1;
                lat += (arr[index + 7] >> 4) * 0.01;
                lat += (arr[index + 7] & 0X0F) * 0.001;
                lat += (arr[index + 8] >> 4) * 0.0001;
                lat += (arr[index + 8] & 0X0F) * 0.00001;
                lat += (arr[index + 9] >> 4) * 0.000001;
                lat += (arr[index + 9] & 0X0F) * 0.0000001;
                int latemi = (arr[index + 5] >> 6);
                if (latemi == 0)
                {
                    lat = -lat;
                }
                cor.Latitude = lat;
                result.Add(cor);
                index += 10;
            }
            return result;
        }
    }
}
