/*
 * Builds a request whose body holds only the function number, for AFN 0x0D, FN 2, and decodes a
 * one-byte lock status from the reply.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Entities.UnitEntities;

namespace TorsaLin.Protocol.Methods
{
    public class QueryStatusEntityF2Method : IUnitMethod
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

        private ushort _fn = 2;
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

        public byte[] GetBuffer(TorsaLin.Utilities.Protocol.IUnitEntity entity)
        {
            QueryStatusEntityF2 realEntity = (QueryStatusEntityF2)entity;
            List<byte> list = new List<byte>();

            // Like FN 1, the body is the entity's FN as bytes, not this class's FN property.
            list.AddRange(BitConverter.GetBytes(realEntity.FN));
            byte[] dataBuff = list.ToArray();
            list.Clear();
            return dataBuff;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            QueryStatusEntityF2 _Entity;
            // A null entity gets a new QueryStatusEntityF2; a passed one is filled in place and
            // must be of that type.
            if (entity == null)
            {
                _Entity = new QueryStatusEntityF2();
            }
            else
            {
                _Entity = (QueryStatusEntityF2)entity;
            }
            // buff must hold a byte at offset, or the indexer throws. The byte is stored
            // unchanged, and offset moves by 1.
            _Entity.HexLockStatus = buff[offset];
            offset += 1;
            return _Entity;
        }
    }
}
