/*
 * Builds a request and decodes a counted list of four-byte error codes for a real-time data unit.
 * GetBuffer sends only FN. Decompose reads a count byte and copies count times four bytes. It
 * stores them in ErrorCode as one uppercase hex string with no separators.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Protocol.Methods
{
    public class RealtimeUpDataEntityF12Method : IUnitMethod
    {
        static string summary = String.Empty;

        byte _afn = 0x0C;

        ushort _fn = 0x0108;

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
            RealtimeUpDataEntityF12 tempEntity = (RealtimeUpDataEntityF12)entity;
            List<byte> tempList = new List<byte>();
            tempList.AddRange(BitConverter.GetBytes(tempEntity.FN));
            byte[] result = tempList.ToArray();
            tempList.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            RealtimeUpDataEntityF12 tempEntity = entity == null ? new RealtimeUpDataEntityF12() : (RealtimeUpDataEntityF12)entity;
            // The count byte is multiplied by four: a count of 3 reads 12 bytes and yields a
            // 24-character string, and a count of 0 yields an empty string.
            int num = buff[offset] * 4;
            // offset moves past the count byte before the length check, so a null result leaves it
            // one byte further on.
            offset += 1;
            byte[] tempData = new byte[num];
            if (buff.Length < offset + num)
            {
                return null;
            }
            Buffer.BlockCopy(buff, offset, tempData, 0, num);
            offset += num;
            StringBuilder sb = new StringBuilder();
            foreach (byte b in tempData)
            {
                // Two hex digits per byte, zero-padded, so bytes 0A FF 00 01 become "0AFF0001".
                sb.AppendFormat("{0:X2}", b);
            }
            tempEntity.ErrorCode = sb.ToString();
            sb.Clear();
            return tempEntity;
        }
    }
}
