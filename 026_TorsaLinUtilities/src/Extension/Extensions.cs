/*
 * Converts between hex text, binary text and bytes, searches byte arrays for a sub-sequence, and
 * wraps string formatting and comparison. ByteArray2HexString, ByteArray2Hex and Hex2ByteArray
 * build on the character helpers GetHexValue and GetIntValue. HexToByteArray, HexToBinary and
 * BinaryToHex use System.Convert parsing instead.
 */
using System;

namespace TorsaLin.Utilities.Extension
{
    /// <summary>
    /// string 扩展
    /// </summary>
    public static class Extensions
    {
        //十六进制转换为字节数组，

        public static byte[] HexToByteArray(this string hexText)
        {

            // Each pair of characters is parsed as one base-16 byte, so "A0FF" gives {0xA0, 0xFF};
            // an odd-length string makes the final Substring call throw.
            byte[] fBuffer = new byte[hexText.Length / 2];
            for (int i = 0; i < hexText.Length; i += 2)
            {
                fBuffer[i / 2] = Convert.ToByte(hexText.Substring(i, 2), 16);
            }
            return fBuffer;
  
        }
        //将16进制文本转换成二进制 

        public static string HexToBinary(this string text)

        {

            // Parses through Int32, so the text must fit that range, and the binary result has no
            // leading zeros: "1A" gives 26 and then "11010".
            return Convert.ToString(Convert.ToInt32(text, 16), 2);

        }

        //将2进制文本转换成十六进制 

        public static string BinaryToHex(this string txt)

        {

            // The result is lowercase hex without padding, so "11010" gives "1a".
            return Convert.ToString(Convert.ToInt32(txt, 2), 16);

        }
        /// <summary>
        /// 检索,字节数组中第一次出现另外一个字节数组的起始索引的位置
        /// </summary>
        /// <param name="searched"></param>
        /// <param name="find"></param>
        /// <returns></returns>
        public static int ByteIndexOf(this byte[] searched, byte[] find) {
            return ByteIndexOf(searched, find, 0);
        }

        public static int ByteIndexOf(this byte[] searched, byte[] find, int start) {
            // The default count covers the rest of the array from start.
            return ByteIndexOf(searched, find, start, searched.Length - start);
        }

        public static int ByteIndexOf(this byte[] searched, byte[] find, int start, int count) {
            bool match = true;
            int len = find.Length - 1;
            int right;
            // end is the last index at which find still fits inside the window. Searching {3,4} in
            // {1,2,3,4} from 0 gives an end of 2 and returns 2, and a result of -1 means no match.
            int end = start + count - find.Length;
            for (int i = start; i <= end; i++) {
                right = 0;
                match = true;
                // Candidates are first filtered by the first and last bytes. Patterns longer than
                // 11 bytes also compare the second and second-to-last bytes, and the middle loop
                // then skips every position already checked on both sides.
                if (find[0] == searched[i] && find[len] == searched[i + len]) {
                    right++;
                    if (len > 10) {
                        if (find[right] == searched[i + right] && find[len - right] == searched[i + len - right])
                            right++;
                        else
                            continue;
                    }
                    for (int k = right; k < find.Length - right; k++) {
                        if (find[k] != searched[i + k]) {
                            match = false;
                            break;
                        }
                    }
                    if (match) {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// 将byte数组转换成字符串,每一个byte间使用split分开
        /// 方法中若有任何异常, 将返回空字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="split"></param>
        /// <returns></returns>
        public static string ByteArray2HexString(this byte[] bytes, string split = " ") {
            // Only the first character of split is used as the separator, so {0x0A, 0xFF} with "-"
            // gives "0A-FF".
            return ByteArray2Hex(bytes, split[0]);
        }
        /// <summary>
        /// 将byte数组转换成字符串,每一个byte间使用split分开
        /// 方法中若有任何异常, 将返回空字符串
        /// 将截取bytes中的一部分!
        /// bytes.Lenght-offset-length&gt;=0
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="offset">从什么位置开始截取</param>
        /// <param name="length">截取长度</param>
        /// <param name="split"></param>
        /// <returns></returns>
        public static string ByteArray2HexString(this byte[] bytes, int offset, int length, string split = " ") {
            return ByteArray2Hex(bytes, offset, length, split[0]);
        }
        public static string ByteArray2Hex(byte[] byteArray, char splitChar) {
            if (byteArray == null)
                throw new ArgumentNullException("byteArray");
            if (byteArray.Length == 0)
                return String.Empty;
            // Three characters are written per byte and the final separator is cut off when the
            // string is built, so n bytes give 3n − 1 characters.
            int size = byteArray.Length * 3;
            char[] tempStr = new char[size];
            int indx = 0;
            for (int i = 0; i < size; i += 3) {
                byte myByte = byteArray[indx++];
                tempStr[i] = GetHexValue(myByte / 16);
                tempStr[i + 1] = GetHexValue(myByte % 16);
                tempStr[i + 2] = splitChar;

            }
            return new String(tempStr, 0, tempStr.Length - 1);
        }
        public static string ByteArray2Hex(byte[] byteArray, int offset, int length, char splitChar) {
            if (byteArray == null)
                throw new ArgumentNullException("byteArray");
            // A zero or negative length returns an empty string. Otherwise bytes from offset
            // onward are read with no separate bounds check, so an overrun throws from the array
            // indexer.
            if (length <= 0) {
                return String.Empty;
            }

            int size = length * 3;
            char[] tempStr = new char[size];
            int indx = offset;
            for (int i = 0; i < size; i += 3) {
                byte myByte = byteArray[indx++];
                tempStr[i] = GetHexValue(myByte / 16);
                tempStr[i + 1] = GetHexValue(myByte % 16);
                tempStr[i + 2] = splitChar;

            }
            return new String(tempStr, 0, tempStr.Length - 1);
        }
        public static byte[] Hex2ByteArray(string hexStr)
        {
            if (hexStr == null)
                throw new ArgumentNullException("hexStr");
            if (hexStr.Length == 0)
                return new byte[0];

            // Each pair of characters forms one byte through GetIntValue, which accepts either
            // letter case, so "a0FF" gives {0xA0, 0xFF}.
            byte[] result = new byte[hexStr.Length / 2];
            for (int i = 0; i < hexStr.Length; i += 2)
            {
                result[i / 2] = (byte)(GetIntValue(hexStr[i]) * 16 + GetIntValue(hexStr[i + 1]));
            }
            return result;
        }

        internal static char GetHexValue(int i)
        {
            // Maps 0–9 to '0'–'9' and 10–15 to 'A'–'F', so the hex output is uppercase.
            if (i < 10)
            {
                return (char)(i + 48);
            }
            return (char)(i - 10 + 65);
        }

        public static int GetIntValue(char charX)
        {
            // Characters above '9' are upper-cased and counted from 'A' = 10, so 'f' and 'F' both
            // give 15; digits are counted from '0' = 0.
            if (charX > '9')
            {
                return char.ToUpperInvariant(charX) - 65 + 10;
            }
            else
            {
                return charX - 48;
            }
        }

        /// <summary>
        /// 自定义 格式化字符串
        /// 用法 string a={0},{1}.".FormatString("a",5);
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string FormatString(this string format, params object[] args) {
            return string.Format(format, args);
        }
        /// <summary>
        /// The caller chooses the comparison rules through the StringComparison argument.
        /// </summary>
        public static bool EqualTo(this string source, String target, StringComparison ignoreCase) {
            return String.Compare(source, target, ignoreCase) == 0;
        }
        public static bool EqualTo(this string source, String target) {


            // Uses ordinal ignore-case comparison, so "abc" and "ABC" are equal.
            return String.Compare(source, target, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }


}
