/*
 * Reads and writes the AFN 10 unit that carries ICCID text. GetBuffer emits only the FN. Decompose
 * checks that a fixed 20 bytes remain, copies them, decodes them as GB2312 into ICCID and advances
 * the caller's offset by 20. If too few bytes remain, it returns null and leaves offset unchanged,
 * so the caller can tell a truncated frame from a parsed one.
 */
using System.Collections.Generic;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;

namespace TorsaLin.Entities.UnitEntities
{
    public class ParamemterQueryEntityF28Method : IUnitMethod
    {
        private byte _AFN = 10;
        public byte AFN { get { return this._AFN; } set { _AFN = value; } }
        private ushort _FN = 776;
        public ushort FN { get { return this._FN; } set { this._FN = value; } }
        public int Ver { get { return 0; } }

        private static string summary = string.Empty;

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return ParamemterQueryEntityF28Method.summary; }
        }



        public byte[] GetBuffer(IUnitEntity entity)
        {
            var item = (ParamemterQueryEntityF28)entity;
            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(entity.FN));

            byte[] buff = buffList.ToArray();
            buffList.Clear();
            buffList = null;
            return buff;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParamemterQueryEntityF28 ety = null;
            if (entity == null)
            {
                ety = new ParamemterQueryEntityF28();
            }
            else
            {
                ety = (ParamemterQueryEntityF28)entity;
            }
            int len = 20;
            // Example: at offset 6, a 25-byte buffer needs 26 bytes, so this returns null, while a
            // 26-byte buffer passes.
            if (buff.Length < offset + len)
            {
                return null;
            }
            byte[] desBuff = new byte[len];
            Buffer.BlockCopy(buff, offset, desBuff, 0, len);
            // All 20 bytes are decoded, so padding zero bytes end up as '\0' characters in ICCID
            // rather than being trimmed.
            ety.ICCID = System.Text.Encoding.GetEncoding("GB2312").GetString(desBuff);
            offset += len;
            return ety;
        }
    }
}
