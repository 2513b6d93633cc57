/*
 * Decodes a unit (FN defaults to 0x20) that holds a 2-byte length prefix followed by that many
 * bytes of GB2312 text. Decompose checks the prefix and the full text span, stores the decoded
 * string as DiagnosisResult, and advances the shared offset past both. GetBuffer writes only the
 * entity's FN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
namespace TorsaLin.Protocol.Methods
{
    public class RealtimeUpDataEntityF6Method : IUnitMethod
    {
        private byte _afn = 0x0C;
        public byte AFN
        {
            get { return _afn; }
            set { _afn = value; }
        }
        private ushort _fn = 0x20;
        public ushort FN
        {
            get { return _fn; }
            set { _fn = value; }
        }
        public int Ver
        {
            get { return 0; }
        }
        private static string summary = string.Empty;
        public string Summary
        {
            get { return summary; }
        }
        
        /// <summary>
        /// The output is always two bytes holding the entity's FN; the text is not serialized.
        /// </summary>
        public byte[] GetBuffer(IUnitEntity entity)
        {
            RealtimeUpDataEntityF6 unit = (RealtimeUpDataEntityF6)entity;

            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(unit.FN));

            byte[] buff = buffList.ToArray();

            buffList.Clear();
            return buff;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            RealtimeUpDataEntityF6 unit;
            if (entity == null)
            {
                unit = new RealtimeUpDataEntityF6();
            }
            else
            {
                unit = (RealtimeUpDataEntityF6)entity;
            }

            // There are two checks: first that the length prefix exists, then that the whole text
            // fits. Either failure returns null and leaves the offset unchanged.
            if (buff.Length < offset + 2)
            {
                return null;
            }
            // The length is read in host byte order. Example: a prefix value of 10 at offset 0
            // needs at least 12 bytes.
            UInt16 dataLength = BitConverter.ToUInt16(buff, offset);
            if (buff.Length < offset + 2 + dataLength)
            {
                return null;
            }

            offset += 2;
            // dataLength counts bytes, not characters, and a zero length gives an empty string.
            unit.DiagnosisResult = Encoding.GetEncoding("gb2312").GetString(buff, offset, dataLength);
            // On success the offset has moved by 2 + dataLength in total.
            offset += dataLength;
            return unit;
        }
    }
}
