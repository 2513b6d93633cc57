/*
 * Queries one parameter unit whose reply holds two 16-bit limits: a maximum continuous driving
 * time and a minimum continuous resting time. GetBuffer sends only FN. Decompose reads both values
 * in that order with BitConverter, in host byte order, and moves offset forward by four.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace TorsaLin.Protocol.Methods
{
    public class ParamemterQueryEntityF7Method : IUnitMethod
    {
        static string summary = String.Empty;

        byte _afn = 0x0A;

        ushort _fn = 0x0040;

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
            ParameterEntityF7 temEntity = (ParameterEntityF7)entity;
            List<byte> tempList = new List<byte>();
            tempList.AddRange(BitConverter.GetBytes(temEntity.FN));
            byte[] result = tempList.ToArray();
            tempList.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParameterEntityF7 tempEntity = entity == null ? new ParameterEntityF7() { AFN = this.AFN, FN = this.FN } : (ParameterEntityF7)entity;
            // Returns null with offset unchanged unless more than four bytes remain from offset,
            // so a buffer that ends right after the two values gives null.
            if (offset + 4 >= buff.Length)
            {
                return null;
            }
            // On a little-endian host, bytes 10 0E read as 0x0E10 = 3600.
            tempEntity.MaximumContinuousDrivingTime = BitConverter.ToUInt16(buff, offset);
            offset += 2;
            tempEntity.MinimumContinuousRestingTime = BitConverter.ToUInt16(buff, offset);
            offset += 2;
            return tempEntity;
        }
    }
}
