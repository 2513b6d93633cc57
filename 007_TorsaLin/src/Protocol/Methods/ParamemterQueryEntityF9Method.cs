/*
 * Queries one parameter unit whose reply is a two-byte maximum speed. GetBuffer sends only FN.
 * Decompose checks the length and copies the two bytes into a scratch array. ResolveMaxSpead
 * combines them into MaxSpead, and then offset moves past them.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Protocol.Methods
{
    public class ParamemterQueryEntityF9Method : IUnitMethod
    {
        static string summary = String.Empty;

        byte _afn = 0x0A;

        ushort _fn = 0x0101;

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

        public string Summary
        {
            get { return summary; }
        }

        public byte[] GetBuffer(IUnitEntity entity)
        {
            ParameterEntityF9 temEntity = (ParameterEntityF9)entity;
            List<byte> tempList = new List<byte>();
            tempList.AddRange(BitConverter.GetBytes(temEntity.FN));
            byte[] result = tempList.ToArray();
            tempList.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParameterEntityF9 tempEntity = entity == null ? new ParameterEntityF9() { AFN = this.AFN, FN = this.FN } : (ParameterEntityF9)entity;
            // Needs more than two bytes from offset; on null, offset is unchanged.
            if (buff.Length <= offset + 2)
            {
                return null;
            }
            byte[] tempData = new byte[2];
            Buffer.BlockCopy(buff, offset, tempData, 0, 2);
            ResolveMaxSpead(ref tempEntity, tempData);
            offset += 2;
            return tempEntity;
        }

        private void ResolveMaxSpead(ref ParameterEntityF9 entity, byte[] message)
        {
            // The first byte counts plain binary hundreds, and the second holds two BCD digits. So
            // 01 25 gives 100+20+5 = 125, and 02 99 gives 299. A nibble above 9 is still added as
            // it is: 0x1A adds 10+10 = 20.
            int value = message[0] * 100 + ((message[1] >> 4) * 10) + (message[1] & 0x0F);
            entity.MaxSpead = value;
        }
    }
}
