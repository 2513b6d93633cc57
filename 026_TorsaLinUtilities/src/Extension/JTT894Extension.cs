/*
 * Turns BCD-coded bytes into readable strings and DateTime values and back, and scales an integer
 * coordinate to degrees. Times carry a year offset from 2000 and, in the seven-byte form, a
 * trailing byte in tens of milliseconds. The per-byte conversions go through ParseReadHelper.
 */
using System;
using System.Linq;

namespace TorsaLin.Utilities.Extension
{
    public static class JTT894Extension
    {
        /// <summary>
        /// 转换成BCD格式的字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ToBcdString(this byte[] bytes)
        {
            // BitConverter.ToString writes each byte as two uppercase hex digits joined by '-',
            // which for BCD bytes reads as their decimal digits: {0x12, 0x34} gives "12-34".
            return BitConverter.ToString(bytes);
        }

        /// <summary>
        /// 把时间格式的字节数据转换成，时间字符串
        /// </summary>
        /// <param name="bcdBytes"></param>
        /// <param name="yearStart">字节数据是否以年份开始，默认为true，若为false则从时开始</param>
        /// <returns></returns>
        public static string ToBcdTime(this byte[] bcdBytes, bool yearStart = true)
        {
            //BCD[6] 
            if (yearStart)
            {
                // With yearStart, the first three bytes form a date part joined by '-' and the
                // next three form a time part joined by ':'. A seventh byte is appended after '.',
                // and any other length of at least 3 uses whatever bytes exist for the time part.
                // Without yearStart, only the first three bytes are printed, joined by ':'.
                if (bcdBytes.Length < 3 && yearStart)
                {
                    throw new NotSupportedException("BCD数据长度不够");
                }
                if (bcdBytes.Length == 6)
                {
                    return BitConverter.ToString(bcdBytes.Take(3).ToArray()) + " " + string.Join(":", bcdBytes.Skip(3).Take(3).Select(p => p.ToString("X2")));
                }
                else if (bcdBytes.Length == 7)
                {
                    return BitConverter.ToString(bcdBytes.Take(3).ToArray()) + " " + string.Join(":", bcdBytes.Skip(3).Take(3).Select(p => p.ToString("X2"))) + "." + bcdBytes[bcdBytes.Length - 1].ToString("X2");
                }
                else return BitConverter.ToString(bcdBytes.Take(3).ToArray()) + " " + string.Join(":", bcdBytes.Skip(3).Take(3).Select(p => p.ToString("X2")));
            }
            else
            {
                return string.Join(":", bcdBytes.Take(3).Select(p => p.ToString("X2")));
            }
        }

        //转换BCD码为时间
        public static DateTime Bcd894TimeToDateTime(this byte[] bcdBytes)
        {
            // Only 6 or 7 bytes are accepted, and any other length throws NotSupportedException.
            // The DateTime constructor also throws if a converted field is out of range.
            if (bcdBytes.Length == 6)
            {
                return new DateTime(2000 + ParseReadHelper.ConvertBCDToInt(bcdBytes[0]), ParseReadHelper.ConvertBCDToInt(bcdBytes[1]), ParseReadHelper.ConvertBCDToInt(bcdBytes[2])
                           , ParseReadHelper.ConvertBCDToInt(bcdBytes[3]), ParseReadHelper.ConvertBCDToInt(bcdBytes[4]), ParseReadHelper.ConvertBCDToInt(bcdBytes[5]));
            }
            else if (bcdBytes.Length == 7)
            {
                // The seventh byte counts tens of milliseconds, so a converted value of 45 becomes
                // 450 ms.
                return new DateTime(2000+ParseReadHelper.ConvertBCDToInt(bcdBytes[0]), ParseReadHelper.ConvertBCDToInt(bcdBytes[1]), ParseReadHelper.ConvertBCDToInt(bcdBytes[2])        
                           , ParseReadHelper.ConvertBCDToInt(bcdBytes[3]), ParseReadHelper.ConvertBCDToInt(bcdBytes[4]), ParseReadHelper.ConvertBCDToInt(bcdBytes[5])
                           , ParseReadHelper.ConvertBCDToInt(bcdBytes[6]) * 10);
            }
            else throw new NotSupportedException("只能处6字节,与7字节的DBC码时间");
        }

        /// <summary>
        /// 经纬度转换,除以1000000
        /// </summary>
        /// <param name="latLon"></param>
        /// <returns></returns>
        public static double ToLatLon(this UInt32 latLon)
        {
            // Multiplies by 0.000001, so 12345678 becomes 12.345678.
            return latLon * 0.000001d;
        }

        /// <summary>
        /// 把时间转换成6字节BCD格式的字节数据
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static byte[] ToDateBCD6(this  DateTime d)
        {
            // Year % 1000 leaves the last two digits for years 2000 through 2099, which matches
            // the 2000 that Bcd894TimeToDateTime adds back.
            return new byte[]{ParseReadHelper.ConvertBCD((byte)(d.Year % 1000)),ParseReadHelper.ConvertBCD((byte)d.Month),ParseReadHelper.ConvertBCD((byte)d.Day),
                              ParseReadHelper.ConvertBCD((byte)d.Hour),ParseReadHelper.ConvertBCD((byte)d.Minute),ParseReadHelper.ConvertBCD((byte)d.Second)};
        }

        /// <summary>
        /// 把时间转换成7字节BCD格式的字节数据
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static byte[] ToDateBCD7(this  DateTime d)
        {
            // Milliseconds are divided by 10 to fit in one byte, so 456 ms is stored as 45 and
            // reads back as 450.
            return new byte[]{ParseReadHelper.ConvertBCD((byte)(d.Year % 1000)),ParseReadHelper.ConvertBCD((byte)d.Month),ParseReadHelper.ConvertBCD((byte)d.Day),
                              ParseReadHelper.ConvertBCD((byte)d.Hour),ParseReadHelper.ConvertBCD((byte)d.Minute),ParseReadHelper.ConvertBCD((byte)d.Second),
                              ParseReadHelper.ConvertBCD((byte)(d.Millisecond/10))
                              };
        }
    }
}
