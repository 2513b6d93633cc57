/*
 * Handles a parameter query whose reply carries a CCF file name, stored as one length byte and
 * then that many GB2312 bytes. GetBuffer emits the entity's FN alone. Decompose fills CcfFileName
 * and moves the shared offset past both parts.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Protocol.Methods
{
    public class ParamemterQueryEntityF12Method : IUnitMethod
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

        private ushort _fn = 264;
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

        /// <summary>
        /// Only FN is serialised; the cast to ParameterEntityF12 throws for any other entity type.
        /// </summary>
        public byte[] GetBuffer(IUnitEntity entity)
        {
            ParameterEntityF12 parameter = (ParameterEntityF12)entity;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(BitConverter.GetBytes(parameter.FN));
            byte[] result = buffer.ToArray();
            buffer.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParameterEntityF12 fnObj;
            if (entity == null)
            {
                fnObj = new ParameterEntityF12()
                {
                    AFN = this.AFN,
                    FN = this.FN,
                };
            }
            else
            {
                fnObj = (ParameterEntityF12)entity;
            }
            // len is a single byte, so the name is at most 255 encoded bytes; offset moves past it
            // before the bounds check.
            byte len = buff[offset];
            offset += 1;
            // Null is returned unless more than len bytes follow the length byte.
            if (buff.Length <= offset + len)
            {
                return null;
            }
            fnObj.CcfFileName = Encoding.GetEncoding("gb2312").GetString(buff, offset, len);//CCF文件名
            // Example: a length byte of 6 consumes seven bytes in total.
            offset += len;
            return fnObj;
        }
    }
}
