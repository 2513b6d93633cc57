/*
 * Builds a request whose body holds only the function number, for AFN 0x0D, FN 1. It decodes the
 * reply as an eight-byte GB2312 firmware string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Entities.UnitEntities;

namespace TorsaLin.Protocol.Methods
{
    public class QueryStatusEntityF1Method : IUnitMethod
    {
        /// <summary>
        /// 上行：9-10   Byte XX	AFN = 0x0D
        ///下行：13-14	Byte	XX	AFN = 0x0D
        /// </summary>
        private byte _afn = 0x0D;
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

        /// <summary>
        /// 上行：11-		Byte XX	固件版本标识
        ///下行：15-		Byte	XX	灰度台扣押状态
        /// </summary>
        private ushort _fn = 1;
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

        public int Ver
        {
            get { return 0; }
        }

        private static string summary = string.Empty;
        public string Summary
        {
            get { return summary; }
        }

        /// <summary>
        /// The request body is only the entity's FN as bytes from BitConverter, not this class's FN
        /// property.
        /// </summary>
        public byte[] GetBuffer(TorsaLin.Utilities.Protocol.IUnitEntity entity)
        {
            QueryStatusEntityF1 realEntity = (QueryStatusEntityF1)entity;
            List<byte> list = new List<byte>();

            list.AddRange(BitConverter.GetBytes(realEntity.FN));
            byte[] dataBuff = list.ToArray();
            list.Clear();
            return dataBuff;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            QueryStatusEntityF1 _Entity;
            // A passed entity is filled in place and must be a QueryStatusEntityF1, or the cast
            // throws InvalidCastException.
            if (entity == null)
            {
                _Entity = new QueryStatusEntityF1();
            }
            else
            {
                _Entity = (QueryStatusEntityF1)entity;
            }
            // When fewer than eight bytes remain after offset, it returns null and leaves offset
            // unchanged. Otherwise the eight bytes are decoded as GB2312 text, any padding
            // characters included, and offset moves by 8.
            if (buff.Length < (offset + 8))
            {
                return null;
            }
            _Entity.Fireware = Encoding.GetEncoding("gb2312").GetString(buff, offset, 8);
            offset += 8;
            return _Entity;
        }
    }
}
