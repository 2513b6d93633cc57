/*
 * Decodes a unit (FN defaults to 0x02) made of a fixed 7-byte block. Decompose copies the block
 * out, passes it with the entity to ConvertHelper.GetDateInfor, and then moves the shared offset
 * past it. GetBuffer serializes only the entity's FN as two bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
namespace TorsaLin.Protocol.Methods
{
    public class RealtimeUpDataEntityF2Method : IUnitMethod
    {
        private byte _afn = 0x0C;
        public byte AFN
        {
            get { return _afn; }
            set { _afn = value; }
        }
        private ushort _fn = 0x02;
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
        ConvertHelper convertHepler = new ConvertHelper();
        /// <summary>
        /// The result is always two bytes taken from the entity's FN; the date block is never
        /// written back.
        /// </summary>
        public byte[] GetBuffer(IUnitEntity entity)
        {
            RealtimeUpDataEntityF2 unit = (RealtimeUpDataEntityF2)entity;

            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(unit.FN));

            byte[] buff = buffList.ToArray();

            buffList.Clear();
            return buff;
        }

        /// <summary>
        /// A supplied entity is filled in place and must be a RealtimeUpDataEntityF2, or the cast
        /// throws. When entity is null, a new instance is created.
        /// </summary>
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            RealtimeUpDataEntityF2 unit;
            if (entity == null)
            {
                unit = new RealtimeUpDataEntityF2();
            }
            else
            {
                unit = (RealtimeUpDataEntityF2)entity;
            }

            // If the input is short, the method returns null and leaves the offset unchanged, so
            // the caller can tell that nothing was consumed.
            if (buff.Length < offset + 7)
            {
                return null;
            }
            byte[] dateInforBuff = new byte[7];
            Buffer.BlockCopy(buff, offset, dateInforBuff, 0, 7);

            // unit is passed by ref, so the returned instance is whatever the helper leaves in it.
            convertHepler.GetDateInfor(dateInforBuff,ref unit);


            // The offset moves only after the helper returns, and on success it always advances by
            // exactly 7.
            offset += 7;
            return unit;
        }
    }
}
