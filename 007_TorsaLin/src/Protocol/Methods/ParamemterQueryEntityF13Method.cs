/*
 * Handles a parameter query whose reply is one 2-byte value, stored in SdCarStroreageFrequency.
 * GetBuffer sends just the FN. Decompose reads the value in machine byte order and advances the
 * shared offset by two.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Protocol.Methods
{
    public class ParamemterQueryEntityF13Method : IUnitMethod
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

        /// <summary>
        /// Default FN given to entities that Decompose creates; the setter can override it per
        /// instance.
        /// </summary>
        private ushort _fn = 272;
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

        /// <summary>
        /// Static, so every instance shares it; nothing here assigns it, so it stays empty.
        /// </summary>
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
            // The cast throws unless the entity is a ParameterEntityF13; only FN is written.
            ParameterEntityF13 parameter = (ParameterEntityF13)entity;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(BitConverter.GetBytes(parameter.FN));
            byte[] result = buffer.ToArray();
            buffer.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParameterEntityF13 fnObj;
            if (entity == null)
            {
                fnObj = new ParameterEntityF13()
                {
                    FN = this.FN,
                    AFN = this.AFN,
                };
            }
            else
            {
                fnObj = (ParameterEntityF13)entity; ;
            }
            // Nothing is read, and offset stays put, unless more than two bytes remain from
            // offset.
            if (buff.Length <= offset + 2)
            {
                return null;
            }
            // Example: bytes 2C 01 on a little-endian machine give 300.
            fnObj.SdCarStroreageFrequency = BitConverter.ToUInt16(buff, offset);
            offset += 2;
            return fnObj;
        }
    }
}
