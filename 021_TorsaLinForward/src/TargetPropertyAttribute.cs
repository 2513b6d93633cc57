/*
 * An attribute that gives a property its order and size in a message, together with one shared GBK
 * encoding.
 */
using System;
using System.Text;

namespace TorsaLin.Forward
{
    public class TargetPropertyAttribute : Attribute
    {
        /// <summary>
        /// Being static, the encoding is looked up once per type, and all attribute instances share
        /// it.
        /// </summary>
        private static Encoding gBKEncoding = Encoding.GetEncoding("GBK");

        /// <summary>
        /// 实际解析或生成报文时的先后次序
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// 输出时 用户关心的值的位置,值对应的报文长度
        /// </summary>
        public int Size { get; set; }

        public static Encoding GBkEncoding
        {
            get
            {
                return gBKEncoding;
            }
        }
    }
}
