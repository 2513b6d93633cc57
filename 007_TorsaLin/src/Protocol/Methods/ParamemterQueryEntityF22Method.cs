/*
 * Handles a parameter query whose reply is a count byte followed by that many 4-byte J1939 error
 * codes. GetBuffer sends only the FN. Decompose joins the ToHex text of every code into one string
 * and advances the shared offset past all of them.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Protocol.Methods
{
    public class ParamemterQueryEntityF22Method : IUnitMethod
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

        private ushort _fn = 544;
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
            ParameterEntityF22 parameter = (ParameterEntityF22)entity;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(BitConverter.GetBytes(parameter.FN));
            byte[] result = buffer.ToArray();
            buffer.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParameterEntityF22 fnObj;
            if (entity == null)
            {
                fnObj = new ParameterEntityF22()
                {
                    AFN = this.AFN,
                    FN = this.FN,
                };
            }
            else
            {
                fnObj = (ParameterEntityF22)entity;
            }
            if (buff.Length < offset + 1)
            {
                return null;
            }
            var len = buff[offset];//不确定的长度
            offset += 1;
            int errLen = 4;
            // The whole list is bounds-checked before the loop: a count of 3 needs 12 bytes after
            // the count byte, otherwise null is returned with offset already one byte ahead.
            if (buff.Length < offset + len * errLen)
            {
                return null;
            }
            string errCode = string.Empty;
            // A count of 0 skips the loop and leaves J1939ErrorCode as an empty string.
            for (int i = 0; i < len; i++)
            {
                byte[] err = new byte[errLen];
                // Each code is copied into its own 4-byte array before conversion.
                Buffer.BlockCopy(buff, offset, err, 0, errLen);
                // Codes are appended in buffer order with no separator between them.
                errCode += err.ToHex();
                offset += errLen;
            }
            // The string replaces any earlier value on a reused entity.
            fnObj.J1939ErrorCode = errCode;
            return fnObj;
        }
    }
}
