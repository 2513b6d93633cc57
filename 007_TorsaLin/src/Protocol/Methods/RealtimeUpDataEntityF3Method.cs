/*
 * Decodes a unit (FN defaults to 0x04) made of a fixed 4-byte block. Decompose copies the block,
 * passes the copy and the entity to ConvertHelper.GetVoltage, and then advances the shared offset
 * by four. GetBuffer writes only the entity's FN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
namespace TorsaLin.Protocol.Methods
{
    public class RealtimeUpDataEntityF3Method : IUnitMethod
    {
        private byte _afn = 0x0C;
        public byte AFN
        {
            get { return _afn; }
            set { _afn = value; }
        }
        private ushort _fn = 0x04;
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
        /// The output is always two bytes holding the entity's FN; the 4-byte block is not written.
        /// </summary>
        public byte[] GetBuffer(IUnitEntity entity)
        {
            RealtimeUpDataEntityF3 unit = (RealtimeUpDataEntityF3)entity;

            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(unit.FN));

            byte[] buff = buffList.ToArray();

            buffList.Clear();
            return buff;
        }
        ConvertHelper convertHepler = new ConvertHelper();
        /// <summary>
        /// A supplied entity must be a RealtimeUpDataEntityF3, or the cast throws; when entity is
        /// null, a new one is created.
        /// </summary>
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            RealtimeUpDataEntityF3 unit;
            if (entity == null)
            {
                unit = new RealtimeUpDataEntityF3();
            }
            else
            {
                unit = (RealtimeUpDataEntityF3)entity;
            }

            // Example: with buff.Length 12, offset 8 is accepted, but offset 9 returns null and
            // leaves the offset where it was.
            if (buff.Length < offset + 4)
            {
                return null;
            }
            byte[] voltageBuff = new byte[4];
            Buffer.BlockCopy(buff, offset, voltageBuff, 0, 4);

            // The helper gets a separate 4-byte copy, and unit is passed by ref, so the returned
            // instance is whatever the helper leaves in it.
            convertHepler.GetVoltage(voltageBuff,ref unit);


            offset += 4;
            return unit;
        }
    }
}
