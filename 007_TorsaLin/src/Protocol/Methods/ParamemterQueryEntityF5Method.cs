/*
 * Queries one parameter unit whose reply is a single gb2312 file name, stored in DBCFileName.
 * GetBuffer sends only FN. Decompose reads a length byte and then that many name bytes, moving
 * offset past both.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace TorsaLin.Protocol.Methods
{
    public class ParamemterQueryEntityF5Method : IUnitMethod
    {
        static string summary = String.Empty;

        byte _afn = 0x0A;

        ushort _fn = 0x0010;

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
            ParameterEntityF5 temEntity = (ParameterEntityF5)entity;
            List<byte> tempList = new List<byte>();
            tempList.AddRange(BitConverter.GetBytes(temEntity.FN));
            byte[] result = tempList.ToArray();
            tempList.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            // AFN and FN are copied only onto a newly created entity; a passed-in entity is filled
            // as it is.
            ParameterEntityF5 tempEntity = entity == null ? new ParameterEntityF5() { FN = this.FN, AFN = this.AFN } : (ParameterEntityF5)entity;
            // The length is a single byte, so a name is 0–255 encoded bytes.
            byte dbcFileNameLength = buff[offset];
            offset += 1;
            // At least one byte must follow the name. On null, the length byte has already been
            // taken from offset.
            if (buff.Length <= offset + dbcFileNameLength)
            {
                return null;
            }
            tempEntity.DBCFileName = Encoding.GetEncoding("gb2312").GetString(buff, offset, dbcFileNameLength);
            offset += dbcFileNameLength;
            return tempEntity;
        }
    }
}
