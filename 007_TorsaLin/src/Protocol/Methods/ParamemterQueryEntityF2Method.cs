/*
 * Handles a parameter query whose reply holds a server domain and port: a length byte, that many
 * ASCII bytes, then a 2-byte port. Decompose copies the whole block, length byte included, and
 * ResolveDomain splits it into a ServerDomain set on the entity. The shared offset then moves past
 * the block.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Protocol.Methods
{
    public class ParamemterQueryEntityF2Method : IUnitMethod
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

        private ushort _fn = 2;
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
            ParameterEntityF2 parameter = (ParameterEntityF2)entity;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(BitConverter.GetBytes(parameter.FN));
            byte[] result = buffer.ToArray();
            buffer.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParameterEntityF2 fnObj;
            if (entity == null)
            {
                fnObj = new ParameterEntityF2()
                {
                    FN = this.FN,
                    AFN = this.AFN,
                };
            }
            else
            {
                fnObj = (ParameterEntityF2)entity;
            }
            int len = buff[offset];
            // The block is len + 3 bytes: the length byte, the domain text and the two port bytes.
            byte[] domain = new byte[len + 3];
            // Null is returned, with offset unchanged, unless more bytes remain than the block
            // needs.
            if (buff.Length <= offset + domain.Length)
            {
                return null;
            }
            Buffer.BlockCopy(buff, offset, domain, 0, len + 3);
            ResolveDomain(ref fnObj, domain);
            // Example: length byte 9 makes a 12-byte block, so offset advances by 12.
            offset += len + 3;
            return fnObj;
        }

        private void ResolveDomain(ref ParameterEntityF2 entity, byte[] message)
        {
            // The text length is recomputed from the block size rather than read from its first
            // byte, which is skipped.
            var len = message.Length - 3;
            byte[] temp = new byte[len];
            Array.Copy(message, 1, temp, 0, len);
            var domain = Encoding.ASCII.GetString(temp);
            ServerDomain serverDomain = new ServerDomain()
            {
                Domin = domain,
            };
            // The port is the last two bytes in machine order; on a little-endian machine 50 00
            // gives 80.
            temp = new byte[2] { message[message.Length - 2], message[message.Length - 1] };
            serverDomain.Port = BitConverter.ToUInt16(temp, 0);
            entity.ServerDomain = serverDomain;
        }
    }
}
