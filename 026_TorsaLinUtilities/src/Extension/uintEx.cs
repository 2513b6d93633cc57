/*
 * Search and encoding helpers for uint code lists and doubles. IndexOf finds an exact code in an
 * ascending list by binary search. GetIndexOf gives the position where a code would go to keep the
 * list ascending. DoubleToBin packs a number into five bytes of BCD digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Utilities.Extension
{
    public static class uintEx
    {
        /// <summary>
        /// 二分法查找
        /// </summary>
        /// <param name="terminal"></param>
        /// <param name="terminalcode"></param>
        /// <returns></returns>
        public static int IndexOf(this uint terminalcode, List<uint> terminal)
        {
            // Requires terminal to be sorted ascending. Both ends are tested each round before
            // halving, and -1 means not found; an empty list returns -1 at once because right
            // starts at -1.
            int left = 0;
            int right = terminal.Count - 1;
            while (left <= right)
            {
                if (terminal[left] == terminalcode)
                    return left;
                if (terminal[right] == terminalcode)
                    return right;
                // Middle rounds up when left+right is odd: left 0 and right 3 give 2.
                int middle = (left + right) % 2 == 0 ? (left + right) / 2 : (left + right) / 2 + 1;
                if (terminal[middle] == terminalcode)
                    return middle;
                if (terminalcode < terminal[middle])
                    right = middle - 1;
                else
                    left = middle + 1;
            }
            return -1;
        }

        /// <summary>
        /// 获取所在地位置
        /// </summary>
        public static int GetIndexOf(this uint terminalcode, System.Collections.Generic.IList<uint> terminal)
        {
            // An empty list gives position 0, where the first code belongs.
            if (terminal.Count == 0)
                return 0;
            int left = 0;
            int right = terminal.Count - 1;
            while (left <= right)
            {
                if (terminalcode < terminal[left])
                    return left;
                else if (terminalcode > terminal[right])
                    return right + 1;
                // Example with 10, 20, 30: code 5 returns 0 and code 40 returns 3, while code 20
                // narrows to left 2 and returns 2, placing an equal code after the existing one.
                int middle = (left + right) % 2 == 0 ? (left + right) / 2 : (left + right) / 2 + 1;
                if (terminalcode < terminal[middle])
                    right = middle - 1;
                else
                    left = middle + 1;
            }
            return left;
        }

        #region  float类型转换为十六进制
        public static byte[] DoubleToBin(this double input)
        {
            List<byte> listByte = new List<byte>();
            // Example 12.5: the text "12.5" has its integer part padded to "012", the point is
            // removed to give "0125", and it is zero-filled to "0125000000". Packed pairwise this
            // is 01 25 00 00 00, that is three integer digits and seven fraction digits.
            string val = input.ToString(System.Globalization.CultureInfo.InvariantCulture);
            //目前定100万是最大数了
            int len = val.IndexOf(char.Parse("."));
            if (len < 0)
                len = val.Length;
            for (int i = 0; i < 3 - len; i++)
            {
                val = "0" + val;
            }
            val = val.Replace(".", "");
            len = val.Length;
            // Digits beyond ten are cut off, which drops the lowest fraction digits.
            if (val.Length > 10)//超出最大长度，把小数点后缩小
            {
                val = val.Substring(0, 10);
            }
            else
                for (int i = 0; i < 10 - len; i++)
                {
                    val = val + "0";
                }
            char[] chardata = val.ToCharArray();
            for (int i = 0; i < chardata.Length; i += 2)
            {
                int charval = int.Parse(chardata[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
                charval <<= 4;
                charval |= int.Parse(chardata[i + 1].ToString(System.Globalization.CultureInfo.InvariantCulture));
                // Each pair of digits becomes one byte with the first digit in the high nibble;
                // only the low byte of the int is kept.
                listByte.Add(BitConverter.GetBytes(charval)[0]);
            }
            var result = listByte.ToArray();
            listByte.Clear();
            listByte = null;
            return result;
        }
        #endregion
    }
}
