/*
 * Handles a parameter query whose reply holds a 2-byte data upload period followed by a 1-byte
 * heartbeat period. GetBuffer sends only the FN. Decompose checks the length, hands the three
 * bytes to ResolveTerminalCommunicate and then advances the shared offset by three.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Protocol.Methods
{
    public class ParamemterQueryEntityF1Method : IUnitMethod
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

        private ushort _fn = 1;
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
            ParameterEntityF1 parameter = (ParameterEntityF1)entity;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(BitConverter.GetBytes(parameter.FN));
            byte[] result = buffer.ToArray();
            buffer.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParameterEntityF1 fnObj;
            if (entity == null)
            {
                fnObj = new ParameterEntityF1()
                {
                    AFN = this.AFN,
                    FN = this.FN,
                };
            }
            else
            {
                fnObj = (ParameterEntityF1)entity;
            }
            // Parsing happens only when more than three bytes remain from offset; otherwise null
            // is returned and offset is unchanged.
            if (buff.Length <= offset + 3)
            {
                return null;
            }
            ResolveTerminalCommunicate(ref fnObj, buff, offset);
            // The helper takes offset by value, so Decompose advances it here after the fields are
            // filled.
            offset += 3;
            return fnObj;
        }

        private void ResolveTerminalCommunicate(ref ParameterEntityF1 entity, byte[] message, int offset)
        {
            // The two period bytes are copied into their own array so ToUInt16 can read them from
            // index 0; on a little-endian machine 3C 00 gives 60.
            byte[] buff = new byte[2] { message[offset], message[offset + 1] };
            entity.DataUploadPeriod = BitConverter.ToUInt16(buff, 0);
            // The heartbeat period is the raw third byte, 0 to 255.
            entity.HeartBeatPeriod = message[offset + 2];
        }
    }
}
