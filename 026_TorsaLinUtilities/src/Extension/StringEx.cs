/*
 * Turns hex text such as "1A 2B" into bytes: spaces are removed and each following pair of
 * characters is parsed as one base-16 byte, giving 0x1A, 0x2B.
 */
using System;

namespace TorsaLin.Utilities.Extension
{
    public static class StringEx
    {
        public static byte[] ToBytes(this string hexString)
        {
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
                hexString += "0";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        public static byte[] ToGBK(this string s)
        {
            return System.Text.Encoding.GetEncoding("GBK").GetBytes(s);
        }

    }
}
