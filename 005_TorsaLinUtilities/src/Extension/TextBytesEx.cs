/*
 * Text-to-byte helpers of the forwarding parsers (BJ_Parsing, PTParsing): ToAscii gives the ASCII
 * bytes of a string, ToGb2312 its GB2312 bytes, and EndlessByte the single byte of a char (the
 * '\0' filler of the Beijing header).
 */
using System.Text;

namespace TorsaLin.Utilities.Extension
{
    public static class TextBytesEx
    {
        public static byte[] ToAscii(this string s)
        {
            return Encoding.ASCII.GetBytes(s);
        }

        public static byte[] ToGb2312(this string s)
        {
            return Encoding.GetEncoding("gb2312").GetBytes(s);
        }

        public static byte[] EndlessByte(this char c)
        {
            return new[] { (byte)c };
        }
    }
}
