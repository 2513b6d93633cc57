/*
 * Queries one parameter unit whose reply is a single gb2312 file name, stored in INKFileName.
 * GetBuffer sends only FN. Decompose reads a one-byte length, decodes that many bytes and leaves
 * offset just past the name.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace TorsaLin.Protocol.Methods
{
    public class ParamemterQueryEntityF6Method : IUnitMethod
    {
        static string summary = String.Empty;

        byte _afn = 0x0A;

        ushort _fn = 0x0020;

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
            ParameterEntityF6 temEntity = (ParameterEntityF6)entity;
            List<byte> tempList = new List<byte>();
            tempList.AddRange(BitConverter.GetBytes(temEntity.FN));
            byte[] result = tempList.ToArray();
            tempList.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            // A caller's entity is reused without touching its AFN or FN.
            ParameterEntityF6 tempEntity = entity == null ? new ParameterEntityF6() { AFN = this.AFN, FN = this.FN } : (ParameterEntityF6)entity;
            // The one-byte length limits the name to 255 encoded bytes. A length of 0 gives an
            // empty name and consumes only this byte.
            byte INKFileNameLength = buff[offset];
            offset += 1;
            // gb2312 is a multi-byte encoding, so the length counts bytes, not characters.
            tempEntity.INKFileName = Encoding.GetEncoding("gb2312").GetString(buff, offset, INKFileNameLength);
            offset += INKFileNameLength;
            return tempEntity;
        }
    }
}
