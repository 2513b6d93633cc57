/*
 * Reads and writes the AFN 10 unit that holds a variable-length UDSDiagnosis byte block. After the
 * FN, both directions use the same layout: a two-byte length in host byte order followed by that
 * many raw bytes. Decompose therefore consumes exactly what GetBuffer produced and moves offset by
 * 2 plus the length.
 */
using System.Collections.Generic;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;

namespace TorsaLin.Entities.UnitEntities
{
    public class ParamemterQueryEntityF29Method : IUnitMethod
    {
        private byte _AFN = 10;
        public byte AFN { get { return this._AFN; } set { _AFN = value; } }
        private ushort _FN = 784;
        public ushort FN { get { return this._FN; } set { this._FN = value; } }
        public int Ver { get { return 0; } }

        private static string summary = string.Empty;

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return ParamemterQueryEntityF29Method.summary; }
        }



        public byte[] GetBuffer(IUnitEntity entity)
        {
            var item = (ParamemterQueryEntityF29)entity;
            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(entity.FN));
            // A null UDSDiagnosis is written as length zero with no data. Decompose reads that
            // back as an empty array, not null.
            if (item.UDSDiagnosis != null)
            {
                // Lengths above 65535 wrap in the ushort cast. For example, 70000 is written as
                // 4464 while all 70000 bytes still follow.
                buffList.AddRange(BitConverter.GetBytes((ushort)item.UDSDiagnosis.Length));
                buffList.AddRange(item.UDSDiagnosis);
            }
            else
            {
                buffList.AddRange(BitConverter.GetBytes((ushort)0));
            }
            byte[] buff = buffList.ToArray();
            buffList.Clear();
            buffList = null;
            return buff;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParamemterQueryEntityF29 ety = null;
            if (entity == null)
            {
                ety = new ParamemterQueryEntityF29();
            }
            else
            {
                ety = (ParamemterQueryEntityF29)entity;
            }
            ushort len = BitConverter.ToUInt16(buff, offset);
            // The length prefix is consumed before the bounds check, so a null return leaves
            // offset two bytes further on.
            offset += 2;
            // Example: with offset 10 after the prefix and len 8, buff must hold at least 18
            // bytes.
            if (buff.Length < offset + len)
            {
                return null;
            }
            byte[] desBuff = new byte[len];
            Buffer.BlockCopy(buff, offset, desBuff, 0, len);
            ety.UDSDiagnosis = desBuff;
            // Advancing by len puts offset at the first byte after the block, ready for the next
            // unit.
            offset += len;
            return ety;
        }
    }
}
