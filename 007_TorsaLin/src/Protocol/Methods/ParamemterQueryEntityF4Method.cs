/*
 * Queries one parameter unit whose reply is a counted list of coordinates, and stores them in
 * Coords. GetBuffer sends only FN. Decompose takes the count from the low nibble of the byte at
 * offset and copies that byte plus ten bytes per coordinate into a block. ResolveDestination reads
 * ten-byte records from that block starting at index 1. offset moves past the block only when
 * decoding goes ahead.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;


using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Protocol.Methods
{
    public class ParamemterQueryEntityF4Method : IUnitMethod
    {
        static string summary = String.Empty;

        byte _afn = 0x0A;

        ushort _fn = 0x0008;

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
            ParameterEntityF4 temEntity = (ParameterEntityF4)entity;
            List<byte> tempList = new List<byte>();
            tempList.AddRange(BitConverter.GetBytes(temEntity.FN));
            byte[] result = tempList.ToArray();
            tempList.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParameterEntityF4 tempEntity = entity == null ? new ParameterEntityF4() { AFN = this.AFN, FN = this.FN } : (ParameterEntityF4)entity;
            // Only the low nibble counts, so there are at most 15 coordinates. A first byte of
            // 0x23 gives 3 coordinates and a 31-byte block; the high nibble is copied but never
            // read.
            int num = buff[offset] & 0x0F;
            byte[] tempData = new byte[num * 10 + 1];
            // Returns null with offset unchanged unless buff has at least one byte past the block.
            if (buff.Length <= offset + tempData.Length)
            {
                return null;
            }
            Buffer.BlockCopy(buff, offset, tempData, 0, num * 10 + 1);
            ResolveDestination(ref tempEntity, tempData, 1);
            offset += num * 10 + 1;
            return tempEntity;
        }

        /// <summary>
        /// Decompose passes 1, and any nonzero type stores the list in Coords; with 0 the decoded
        /// list would be dropped.
        /// </summary>
        private void ResolveDestination(ref ParameterEntityF4 entity, byte[] message, int type)
        {
            List<Coordinate> coords = new List<Coordinate>();
            for (int i = 1; i < message.Length; i += 10)
            {
                Coordinate coord = new Coordinate();
                // Each value takes five bytes. Bits 4–5 of the first byte are hundreds and its low
                // nibble is tens, followed by units and seven decimal digits, one nibble each,
                // high nibble first. For example, bytes 01 21 50 00 00 give 10+2+0.1+0.05 = 12.15.
                double longitude = ((message[i] & 0x30) >> 4) * 100;
                longitude += ((message[i] & 0x0F)) * 10;
                longitude += (message[i + 1] >> 4);
                longitude += ((message[i + 1] & 0x0F)) * 0.1;
                longitude += ((message[i + 2] >> 4)) * 0.01;
                longitude += ((message[i + 2] & 0x0F)) * 0.001;
                longitude += ((message[i + 3] >> 4)) * 0.0001;
                longitude += ((message[i + 3] & 0x0F)) * 0.00001;
                longitude += ((message[i + 4] >> 4)) * 0.000001;
                longitude += ((message[i + 4] & 0x0F)) * 0.0000001;
                coord.Longitude = longitude;

                // The second five bytes of each record decode to latitude the same way.
                double latitude = ((message[i + 5] & 0x30) >> 4) * 100;
                latitude += ((message[i + 5] & 0x0F)) * 10;
                latitude += (message[i + 6] >> 4);
                latitude += ((message[i + 6] & 0x0F)) * 0.1;
                latitude += ((message[i + 7] >> 4)) * 0.01;
                latitude += ((message[i + 7] & 0x0F)) * 0.001;
                latitude += ((message[i + 8] >> 4)) * 0.0001;
                latitude += ((message[i + 8] & 0x0F)) * 0.00001;
                latitude += ((message[i + 9] >> 4)) * 0.000001;
                latitude += ((message[i + 9] & 0x0F)) * 0.0000001;
                coord.Latitude = latitude;
                coords.Add(coord);
            }
            if (type != 0)
            {
                entity.Coords = coords.ToArray();
                coords.Clear();
            }
        }
    }
}
