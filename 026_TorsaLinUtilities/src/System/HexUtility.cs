/*
 * Replaces byte sequences inside arrays and applies a 0x67-based escape. TcpReolacex68tox6702
 * rewrites 0x67, 0x68 and 0x16 as two-byte 0x67 pairs, so its output contains no 0x68 or 0x16.
 * TcpReolacex6702tox68 reverses that escape, and ByteEx.GetFramex6702Tox68 applies it to each
 * extracted frame. Replace and ReplaceA each scan once from left to right, tracking how much of
 * oldValue has matched so far, and return a new array.
 */
using TorsaLin.Utilities.Extension;
using System;
using System.Collections.Generic;
using System.Linq;

namespace System
{
    public static class HexUtility
    {
        public static byte[] Replace(this byte[] sourceByteArray, byte[] oldValue, byte[] newValue)
        {
            // maxLen sizes the work buffer from the ratio of new to old length and is never below
            // the source length; a 3-byte source with old {2} and new {9,9} gives 2/1 × 3 + 1 = 7.
            int maxLen = (int)((newValue.Length / (double)oldValue.Length) * sourceByteArray.Length) + 1;
            maxLen = Math.Max(maxLen, sourceByteArray.Length);
            byte[] cloneArray = new byte[maxLen];
            int cloneIndex = 0;
            int start = -1;
            int end = -1;
            int compareIndex = 0;
            for (int i = 0; i < sourceByteArray.Length; i++)
            {
                // Every byte is copied first, and on a completed match the copied bytes are
                // overwritten by newValue. With source {1,2,3}, old {2} and new {9,9}, cloneIndex
                // is 2 after copying the 2, rewinds to 1, and becomes 3 after 9 9 is written,
                // giving {1,9,9,3}.
                cloneArray[cloneIndex] = sourceByteArray[i];
                cloneIndex++;
                if (sourceByteArray[i] == oldValue[compareIndex])
                {
                    if (compareIndex == 0)
                    {
                        start = i;
                    }
                    if (compareIndex == oldValue.Length - 1)
                    {
                        end = i;
                        compareIndex = 0;
                    }
                    else
                    {
                        compareIndex++;
                    }
                }
                else
                {
                    // On a mismatch the partial match is dropped, but the current byte may itself
                    // begin a new match, so it is checked against oldValue[0].
                    compareIndex = 0;
                    if (sourceByteArray[i] == oldValue[0])
                    {
                        start = i;
                        compareIndex = 1;
                    }
                }
                if (start != -1 && end != -1)
                {
                    // 光标前进
                    if (cloneIndex > 0)
                    {
                        // Stepping back one and then by end − start rewinds by oldValue.Length in
                        // total, back to where the match began.
                        cloneIndex--;
                    }

                    // 光标后退
                    cloneIndex -= (end - start);

                    // 替换
                    Buffer.BlockCopy(newValue, 0, cloneArray, cloneIndex, newValue.Length);

                    cloneIndex += newValue.Length;
                    start = end = -1;
                }
            }

            byte[] rArray = null;
            // The else branch runs only for an empty source and then returns an empty array.
            if (cloneIndex != 0 || sourceByteArray.Length != 0)
            {
                rArray = new byte[cloneIndex];
                Buffer.BlockCopy(cloneArray, 0, rArray, 0, rArray.Length);
            }
            else
            {
                rArray = new byte[sourceByteArray.Length];
                Buffer.BlockCopy(sourceByteArray, 0, rArray, 0, rArray.Length);
            }
            return rArray;
        }

        public static byte[] Replace(this byte[] sourceByteArray, List<HexReplaceEntity> replaces)
        {
            byte[] rResult = sourceByteArray;
            // Replacements run in list order, each on the previous output, so a later entry can
            // match bytes produced by an earlier one.
            foreach (var entity in replaces)
            {
                rResult = Replace(rResult, entity.oldValue, entity.newValue);
            }
            return rResult;
        }

        public static byte[] TcpReolacex68tox6702(this byte[] sourceByteArray)
        {
            List<byte> buff = new List<byte>(sourceByteArray.Length);

            var i = 0;

            // Every byte is examined, including the first and last, unlike ByteEx.Escape; 68 05 16
            // becomes 67 02 05 67 03.
            while (i < sourceByteArray.Length)
            {
                var current = sourceByteArray[i];
                var next = i + 1;
                if (current == 0x67)
                {
                    buff.Add(0x67);
                    buff.Add(0x01);
                }
                else if (current == 0x68)
                {
                    buff.Add(0x67);
                    buff.Add(0x02);
                }
                else if (current == 0x16)
                {
                    buff.Add(0x67);
                    buff.Add(0x03);
                }
                else
                {
                    buff.Add(current);
                }
                i++;
            }

            var rCache = buff.ToArray();
            buff.Clear();
            buff = null;
            return rCache;
        }

        /// <summary>
        /// 透传数据反转义
        /// </summary>
        /// <param name="sourceByteArray"></param>
        /// <returns></returns>
        public static byte[] TcpReolacex6702tox68(this byte[] sourceByteArray)
        {
            List<byte> buff = new List<byte>(sourceByteArray.Length);

            var i = 0;

            while (i < sourceByteArray.Length)
            {
                var current = sourceByteArray[i];
                var next = i + 1;
                // A 0x67 is decoded only when a following byte exists and is 01, 02 or 03. That
                // pair then yields 0x67, 0x68 or 0x16 and both bytes are skipped. Any other 0x67,
                // including one in the last position, is copied unchanged, so 67 02 05 67 becomes
                // 68 05 67.
                if (sourceByteArray.Length > next)
                {
                    if (current == 0x67 && sourceByteArray[next] == 0x01)
                    {
                        ++i;
                        buff.Add(0x67);
                        i++;
                        continue;
                    }
                    else if (current == 0x67 && sourceByteArray[next] == 0x02)
                    {
                        ++i;
                        buff.Add(0x68);
                        i++;
                        continue;
                    }
                    else if (current == 0x67 && sourceByteArray[next] == 0x03)
                    {
                        ++i;
                        buff.Add(0x16);
                        i++;
                        continue;
                    }
                }

                buff.Add(current);
                i++;
            }

            var rCache = buff.ToArray();
            buff.Clear();
            buff = null;
            return rCache;
        }

        public static byte[] ReplaceA(this byte[] sourceByteArray, byte[] oldValue, byte[] newValue)
        {
            int maxLen = (int)((newValue.Length / (double)oldValue.Length) * sourceByteArray.Length) + 1;
            maxLen = Math.Max(maxLen, sourceByteArray.Length);
            int compareIndex = 0;
            // maxLen is computed as in Replace but serves only as an initial capacity, since the
            // list grows as needed.
            List<byte> rList = new List<byte>(maxLen);

            for (int i = 0; i < sourceByteArray.Length; i++)
            {
                byte cache = sourceByteArray[i];
                rList.Add(cache);
                if (cache == oldValue[compareIndex])
                {
                    // On a complete match, the oldValue bytes just added are removed from the end
                    // and newValue is appended. With source {1,2,3}, old {2} and new {9,9}, the
                    // list goes 1, then 1 2, then 1 9 9, then 1 9 9 3.
                    if (compareIndex == oldValue.Length - 1)
                    {
                        compareIndex = 0;
                        for (int j = 0; j < oldValue.Length; j++)
                        {
                            rList.RemoveAt(rList.Count - 1);
                        }
                        rList.AddRange(newValue);
                    }
                    else
                    {
                        compareIndex++;
                    }
                }
                else
                {
                    // On a mismatch, only the current byte is tested as the start of a new match.
                    compareIndex = cache == oldValue[0] ? 1 : 0;
                }
            }

            var rCache = rList.ToArray();
            rList.Clear();
            rList = null;
            return rCache;
        }
    }
    /// <summary>
    /// 16进制替换实体
    /// </summary>
    public class HexReplaceEntity
    {
        /// <summary>
        /// 将被替换的16进制字节数据
        /// </summary>
        public byte[] oldValue { get; set; }

        /// <summary>
        /// 替换后的16进制字节数据
        /// </summary>
        public byte[] newValue { get; set; }

    }
}
