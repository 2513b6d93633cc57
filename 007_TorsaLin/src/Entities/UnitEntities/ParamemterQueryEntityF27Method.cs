/*
 * Parses and builds one AFN 10 data unit. GetBuffer emits only the two FN bytes and no payload.
 * Decompose reads a fixed four-byte unsigned value into UsedFlux and moves the caller's offset
 * past it.
 */
using System.Collections.Generic;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;

namespace TorsaLin.Entities.UnitEntities
{
    public class ParamemterQueryEntityF27Method : IUnitMethod
    {
        private byte _AFN = 10;
        /// <summary>
        /// AFN and FN are settable on each instance; Ver stays 0.
        /// </summary>
        public byte AFN { get { return this._AFN; } set { _AFN = value; } }
        private ushort _FN = 772;
        public ushort FN { get { return this._FN; } set { this._FN = value; } }
        public int Ver { get { return 0; } }

        private static string summary = string.Empty;

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return ParamemterQueryEntityF27Method.summary; }
        }



        public byte[] GetBuffer(IUnitEntity entity)
        {
            var item = (ParamemterQueryEntityF27)entity;
            List<byte> buffList = new List<byte>();
            // BitConverter writes the ushort FN as two bytes in host byte order, so the result is
            // always exactly two bytes long.
            buffList.AddRange(BitConverter.GetBytes(entity.FN));

            byte[] buff = buffList.ToArray();
            buffList.Clear();
            buffList = null;
            return buff;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParamemterQueryEntityF27 ety = null;
            // When the caller passes an entity, it is filled in place. Otherwise a new one is
            // created. A non-null entity of another type makes the cast throw
            // InvalidCastException.
            if (entity == null)
            {
                ety = new ParamemterQueryEntityF27();
            }
            else
            {
                ety = (ParamemterQueryEntityF27)entity;
            }
            // Reads four bytes at offset in host byte order. surplusDataLength is not consulted,
            // so a buffer with fewer than four bytes left makes BitConverter throw instead of
            // returning null.
            uint uf= BitConverter.ToUInt32(buff,offset);
            offset += 4;
            ety.UsedFlux = uf;
            return ety;
        }
    }
}
