/*
 * Serializes and parses a parameter whose value is SdCarStroreageFrequency, a single number
 * following the FN. GetBuffer appends BitConverter's bytes of that property after the FN.
 * Decompose reads a UInt16 at offset into the property and advances offset by 2. Decompose fills
 * the given ParameterEntityF13 or a new one. A new one is built with the parameterless
 * constructor, so AFN and FN are not set on it here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Entities.UnitEntities;

namespace TorsaLin.Protocol.Methods
{
    /// <summary>
    /// 设置U盘统计数据的记录频率。
    /// </summary>
    public class ParameterSettingEntityF13Method : IUnitMethod
    {
        #region IUnitMethod 成员
        private byte _afn = 0x04;
        /// <summary>
        /// AFN
        /// </summary>
        public byte AFN
        {
            get
            {
                return _afn;
            }
            set
            {
                _afn = value;
            }
        }


        private ushort _fn = 0x0110;
        /// <summary>
        /// FN
        /// </summary>
        public ushort FN
        {
            get
            {
                return _fn;
            }
            set
            {
                _fn = value;
            }
        }


        private static string summary = string.Empty;
        /// <summary>
        /// 版本
        /// </summary>
        public int Ver
        {
            get { return 0; }
        }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return summary; }
        }

        /// <summary>
        /// 组实体信息。
        /// </summary>
        /// <param name="entity">实体。</param>
        /// <returns>实体对应的二进制数据。</returns>
        public byte[] GetBuffer(IUnitEntity entity)
        {
            ParameterEntityF13 param = (ParameterEntityF13)entity;
            List<byte> buff = new List<byte>();
            buff.AddRange(BitConverter.GetBytes(entity.FN));
            // The number of bytes written follows the declared type of SdCarStroreageFrequency.
            // Decompose always reads exactly 2, so the two match only while that property is 16
            // bits wide.
            buff.AddRange(BitConverter.GetBytes(param.SdCarStroreageFrequency));
            byte[] result = buff.ToArray();
            buff.Clear();
            return result;
        }

        /// <summary>
        /// 将数据流拆分成实体对象。
        /// </summary>
        /// <param name="buff">二进制数据流。</param>
        /// <param name="offset">数据流偏移量。</param>
        /// <param name="surplusDataLength">剩余数据长度。</param>
        /// <param name="entity">实体对象。</param>
        /// <returns>拆分完成的实体对象。</returns>
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParameterEntityF13 buder;
            if (entity == null)
                buder = new ParameterEntityF13();
            else
                buder = (ParameterEntityF13)entity;
            // Example: bytes 2C 01 at offset decode to 300 on a little-endian machine.
            // surplusDataLength is not consulted, so fewer than 2 bytes left at offset makes
            // ToUInt16 throw.
            buder.SdCarStroreageFrequency = BitConverter.ToUInt16(buff, offset);
            offset = offset + 2;
            return buder;
        }

        #endregion
    }
}
