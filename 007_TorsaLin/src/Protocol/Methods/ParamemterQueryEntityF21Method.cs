/*
 * Encodes a request of FN, a 16-byte MD5 and a start and end index, and decodes a reply listing a
 * DBC file name and customer variable names. Decompose walks count-prefixed items: an item tagged
 * 0 sets DBCFileName, and any other tag becomes a CustomerVariableName with that tag as Serial.
 * Each text is a length byte followed by GB2312 bytes, and the shared offset advances past every
 * item read.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Protocol.Methods
{
    public class ParamemterQueryEntityF21Method : IUnitMethod
    {
        private byte _afn = 10;
        public byte AFN
        {
            get
            {
                return this._afn;
            }
            set
            {
                this._afn = value;
            }
        }

        private ushort _fn = 528;
        public ushort FN
        {
            get
            {
                return this._fn;
            }
            set
            {
                this._fn = value;
            }
        }

        public int Ver
        {
            get { return 0; }
        }

        private static string summary = string.Empty;
        public string Summary
        {
            get
            {
                return summary;
            }
        }

        public byte[] GetBuffer(IUnitEntity entity)
        {
            ParameterEntityF21 parameter = (ParameterEntityF21)entity;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(BitConverter.GetBytes(entity.FN));
            for (int index = 0; index < 16; index++)
            {
                // Md5 must hold at least 32 hex characters; each pair is parsed base 16, so "a3"
                // becomes 0xA3, that is 163.
                string hex = parameter.Md5.Substring(2 * index, 2);
                int d = Convert.ToInt32(hex, 16);
                buffer.Add((byte)d);
            }
            // Both indexes are cast to byte, keeping only their low 8 bits.
            buffer.Add((byte)parameter.DBCParameterNameStartIndex);
            buffer.Add((byte)parameter.DBCParameterNameEndIndex);
            byte[] result = buffer.ToArray();
            buffer.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParameterEntityF21 fnObj;
            if (entity == null)
            {
                fnObj = new ParameterEntityF21()
                {
                    FN = this.FN,
                    AFN = this.AFN,
                };
            }
            else
            {
                fnObj = (ParameterEntityF21)entity;
            }
            // At least the count byte must be present, or null is returned with offset unchanged.
            if (buff.Length < offset + 1)
            {
                return null;
            }
            int number = buff[offset];
            offset += 1;
            List<CustomerVariableName> variableNames = new List<CustomerVariableName>();
            for (int index = 0; index < number; index++)
            {
                // Each item needs its tag and length bytes before anything is read; a null return
                // mid-list leaves offset past the items already consumed.
                if (buff.Length < offset + 2)
                {
                    return null;
                }
                // Example: count 2 with items 00 03 a b c then 05 01 x sets DBCFileName to "abc"
                // and adds a variable with Serial 5 named "x".
                if (buff[offset] == 0)
                {
                    offset += 1;
                    int len = buff[offset];
                    offset += 1;
                    if (buff.Length < offset + len)
                    {
                        return null;
                    }
                    fnObj.DBCFileName = Encoding.GetEncoding("gb2312").GetString(buff, offset, len);
                    offset += len;
                }
                else
                {
                    CustomerVariableName local = new CustomerVariableName()
                    {
                        Serial = buff[offset],
                    };
                    offset += 1;
                    int len = buff[offset];
                    offset += 1;
                    if (buff.Length < offset + len)
                    {
                        return null;
                    }
                    local.VariableName = Encoding.GetEncoding("gb2312").GetString(buff, offset, len);
                    // Every decoded variable name gets DataType 7.
                    local.DataType = 7;
                    offset += len;
                    variableNames.Add(local);
                }
            }
            // A new list replaces any earlier VariableNames, and DBCFileName keeps its old value
            // if no item is tagged 0.
            fnObj.VariableNames = variableNames;
            return fnObj;
        }
    }
}
