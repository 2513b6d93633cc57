/*
 * Static helpers that turn zlib-wrapped data into plain bytes by three routes. uncompress uses the
 * framework DeflateStream after skipping the 2-byte zlib header. DCompress and Decompress use
 * SharpZipLib's Inflater, created with noHeader false so that it reads that header itself, and
 * compress goes through Decompress as well. uncompress and compress write into caller-supplied
 * arrays and cut the output to their length, while DCompress and Decompress allocate new arrays
 * and return null for empty input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;

using torsaLin.Logs;

namespace TorsaLin.Utilities
{
    /// <summary>
    /// 这是一个兼容的版本
    /// </summary>
    public static class Zlib
    {
        /// <summary>
        /// 对象访问锁
        /// </summary>
        private static Object lockThis = new Object();
        /// <summary>
        /// 压缩对象
        /// </summary>
        private static Deflater Def = new Deflater(Deflater.DEFAULT_COMPRESSION, false);

        /// <summary>
        /// 解压缩对象
        /// </summary>
        private static Inflater Inf = new Inflater(false);

        

        /// <summary>
        /// 解压缩方法
        /// </summary>
        /// <param name="dest">输出的数据</param>
        /// <param name="destLen">输出数据的长度</param>
        /// <param name="source">原始数据</param>
        /// <param name="sourceLen">原始数据长度</param>
        /// <returns>压缩/解压缩结果</returns>
        public static int uncompress(byte []dest, ref uint destLen, byte []source, uint sourceLen)  
        {
            byte[] newBuffer = null;

            try
            {
                using (MemoryStream compressStream = new MemoryStream(source))
                {
                    compressStream.Position = 2;  //这里过滤掉前2位 过滤zlib在解压缩时无法识别的头字段

                    using (System.IO.Compression.DeflateStream zipStream = new System.IO.Compression.DeflateStream(compressStream, System.IO.Compression.CompressionMode.Decompress))
                    {
                        using (MemoryStream resultStream = new MemoryStream())
                        {
                            // CopyTo reads until DeflateStream reports the end of the data, so the
                            // inflated size here is bounded by memory, not by dest.
                            zipStream.CopyTo(resultStream);

                            newBuffer = resultStream.ToArray();

                            resultStream.Close();
                        }
                    }
                }
            }
            catch (System.Exception ee)
            {
                // Any failure, such as corrupt deflate data, is logged and reported as -3 instead
                // of being thrown to the caller.
                LogProvider.Create().Write(EventType.System,String.Format("解压缩数据失败:{0}",ee));

                return -3;
            }

            if (newBuffer == null)
            {
                return -1;                   //表示解压失败
            }

            // Example: 5000 inflated bytes going into a 4096-byte dest copies 4096 bytes, sets
            // destLen to 4096 and returns -1, so the return code reveals truncation.
            int size = Math.Min(newBuffer.Length, dest.Length);   //取最小长度，防止溢出

            Buffer.BlockCopy(newBuffer, 0, dest, 0, size);

            destLen = (uint)size;

            return newBuffer.Length > dest.Length ? -1 : 0;
        }



        /// <summary>
        /// 已可兼容
        /// 压缩方法
        /// </summary>
        /// <param name="dest">输出的数据</param>
        /// <param name="destLen">输出数据的长度</param>
        /// <param name="source">原始数据</param>
        /// <param name="sourceLen">原始数据长度</param>
        /// <returns>压缩/解压缩结果</returns>
        public static int compress(byte[] dest, ref uint destLen, byte[] source, uint sourceLen)  
        {
            // Inflates the source through Decompress and copies at most dest.Length bytes into
            // dest. It returns the full inflated length, which can exceed what was copied, and
            // leaves destLen unchanged.
            byte[] otherSideBuffer = Decompress(source) ?? new byte[0];

            Buffer.BlockCopy(otherSideBuffer, 0, dest, 0, Math.Min(otherSideBuffer.Length, dest.Length));

            return otherSideBuffer.Length;
        }

        /// <summary>
        /// 一次性解压缩程序
        /// </summary>
        /// <param name="inputByteArray"></param>
        /// <returns></returns>
        public static byte[] DCompress(byte[] inputByteArray)
        {
            // Uses a fresh local inflater on every call, so no inflater state carries over from
            // an earlier call or is shared between threads.
            Inflater Inf = new Inflater(false);

            if (inputByteArray.Length <= 0)
            {
                return null;
            }

            Inf.Reset();

            Inf.SetInput(inputByteArray);

            // Output is inflated in chunks through a scratch buffer 200 times the input size
            // until Inflate yields 0 bytes. For example, 100 input bytes give a 20000-byte buffer.
            byte[] destLen = new byte[inputByteArray.Length * 200];

            using (MemoryStream resultStream = new MemoryStream())
            {
                int result;
                while ((result = Inf.Inflate(destLen)) > 0)
                {
                    resultStream.Write(destLen, 0, result);
                }

                byte[] zipArr = resultStream.ToArray();

                return zipArr;
            }
        }

        /// <summary>
        /// 解压缩程序
        /// </summary>
        /// <param name="inputByteArray"></param>
        /// <returns></returns>
        public static byte[] Decompress(byte[] inputByteArray)
        {
            Inflater inflater = new Inflater(false);

            if (inputByteArray.Length <= 0)
            {
                return null;
            }

            inflater.SetInput(inputByteArray);

            // A 2048-byte chunk buffer. The loop keeps inflating until Inflate yields 0 bytes, so
            // the output is not capped by a size guess as in DCompress.
            byte[] result = new byte[2048];

            using (MemoryStream memoryStream = new MemoryStream())
            {
                int c;
                while ((c = inflater.Inflate(result)) > 0)
                {
                    memoryStream.Write(result, 0, c);
                }

                memoryStream.Flush();

                byte[] zipArr = memoryStream.ToArray();

                memoryStream.Close();

                return zipArr;
            }
        }


    }
}
