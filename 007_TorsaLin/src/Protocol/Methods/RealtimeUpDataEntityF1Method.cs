/*
 * Decodes the unit whose FN defaults to 0x01 under AFN 0x0C. Decompose copies a fixed 2-byte field
 * out of the frame, hands the copy and the entity to ConvertHelper.GetResetNumber, and then moves
 * the shared offset past the field. GetBuffer writes only the entity's FN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
namespace TorsaLin.Protocol.Methods
{
    public class RealtimeUpDataEntityF1Method : IUnitMethod
    {
        private byte _afn = 0x0C;
        public byte AFN
        {
            get { return _afn; }
            set { _afn = value; }
        }
        private ushort _fn = 0x01;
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
            get {return summary;}
        }
        ConvertHelper convertHepler = new ConvertHelper();
        /// <summary>
        /// The output is always two bytes: the entity's own FN in host byte order, as BitConverter
        /// produces it. No payload fields are written.
        /// </summary>
        public byte[] GetBuffer(IUnitEntity entity)
        {
            RealtimeUpDataEntityF1 unit = (RealtimeUpDataEntityF1)entity;

            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(unit.FN));

            byte[] buff = buffList.ToArray();

            buffList.Clear();
            return buff;
     }

        /// <summary>
        /// Callers pass the running offset into the frame. On success it advances by exactly 2; a
        /// supplied entity is filled in place and must be a RealtimeUpDataEntityF1, or the cast
        /// throws.
        /// </summary>
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            RealtimeUpDataEntityF1 unit;
            if (entity == null)
            {
                unit = new RealtimeUpDataEntityF1();
            }
            else
            {
                unit = (RealtimeUpDataEntityF1)entity;
            }
            // If the buffer is short, the method returns null and leaves the offset unchanged.
            // Example: with buff.Length 10, offset 8 passes (10 ≥ 10), but offset 9 returns null.
            if (buff.Length < offset + 2)
            {
                return null;
            }
            byte[] resetNumberBuff = new byte[2];
            Buffer.BlockCopy(buff, offset, resetNumberBuff, 0, 2);

            // unit is passed by ref, so the returned instance is whatever the helper leaves in it.
            convertHepler.GetResetNumber(resetNumberBuff,ref unit);


            offset += 2;
            return unit;
        }
    }
}
