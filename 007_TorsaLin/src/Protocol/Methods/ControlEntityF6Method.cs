/*
 * Carries one diagnosis command string as GB2312 text behind a 2-byte length prefix. GetBuffer
 * writes the entity's FN, the byte length and the text. Decompose reads the same length-prefixed
 * text back and advances the shared offset past it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Entities.UnitEntities;

namespace TorsaLin.Protocol.Methods
{
    public class ControlEntityF6Method : IUnitMethod
    {
        private byte _afn = 5;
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

        private ushort _fn = 32;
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
            ControlEntityF6 parameter = (ControlEntityF6)entity;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(BitConverter.GetBytes(entity.FN));
            // The prefix counts encoded bytes, not characters, so a command of two Chinese
            // characters gives a length of 4.
            byte[] cmdbuf = Encoding.GetEncoding("gb2312").GetBytes(parameter.DiagnosisCommand);
            buffer.AddRange(BitConverter.GetBytes((ushort)cmdbuf.Length));
            buffer.AddRange(cmdbuf);
            byte[] result = buffer.ToArray();
            buffer.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ControlEntityF6 fnObj;
            // A new entity created here gets no AFN or FN; only DiagnosisCommand is filled in
            // below.
            if (entity == null)
            {
                fnObj = new ControlEntityF6();
            }
            else
            {
                fnObj = (ControlEntityF6)entity;
            }
            if (buff.Length < offset + 2)
            {
                return null;
            }
            ushort len = BitConverter.ToUInt16(buff, offset);
            offset += 2;
            // If the text runs past the buffer end, null is returned with offset already moved
            // past the 2-byte prefix.
            if (buff.Length < offset + len)
            {
                return null;
            }
            // Example: prefix bytes 03 00 on a little-endian machine give len 3, so the next 3
            // bytes are decoded and offset ends 5 bytes further on.
            fnObj.DiagnosisCommand = Encoding.GetEncoding("gb2312").GetString(buff, offset, len);
            offset += len;
            return fnObj;
        }
    }
}
