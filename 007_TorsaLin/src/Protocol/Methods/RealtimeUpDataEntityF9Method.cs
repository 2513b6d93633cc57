/*
 * Decodes a unit (FN defaults to 0x0101) made of a fixed 21-byte GPS block. Decompose stores the
 * raw block as GpsData and passes the same bytes with the entity to
 * ConvertHelper.GetGpsInforLonLat. The shared offset advances by 21. GetBuffer writes only the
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
    public class RealtimeUpDataEntityF9Method : IUnitMethod
    {
        private byte _afn = 0x0C;
        public byte AFN
        {
            get { return _afn; }
            set { _afn = value; }
        }
        private ushort _fn = 0x0101;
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
        /// The output is always two bytes holding the entity's FN; the GPS block is not written
        /// back.
        /// </summary>
        public byte[] GetBuffer(IUnitEntity entity)
        {
            RealtimeUpDataEntityF9 unit = (RealtimeUpDataEntityF9)entity;

            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(unit.FN));

            byte[] buff = buffList.ToArray();
            
            buffList.Clear();
            return buff;
        }
        ConvertHelper convertHepler = new ConvertHelper();
        /// <summary>
        /// A supplied entity must be a RealtimeUpDataEntityF9, or the cast throws; when entity is
        /// null, a new one is created.
        /// </summary>
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            RealtimeUpDataEntityF9 unit;
            if (entity == null)
            {
                unit = new RealtimeUpDataEntityF9();
            }
            else
            {
                unit = (RealtimeUpDataEntityF9)entity;
            }

            // If fewer than 21 bytes remain, the method returns null and the offset is untouched.
            if (buff.Length < offset + 21)
            {
                return null;
            }
            byte[] gpsBuff = new byte[21];
            Buffer.BlockCopy(buff, offset, gpsBuff, 0, gpsBuff.Length);
            // The offset is advanced before the helper runs, and on success it always moves by
            // exactly 21.
            offset += gpsBuff.Length;
            // GpsData is assigned before the helper call and refers to the same array that the
            // helper receives.
            unit.GpsData = gpsBuff;
            // unit is passed by ref, so the returned instance is whatever the helper leaves in it.
            convertHepler.GetGpsInforLonLat(gpsBuff, ref unit);


            return unit;
        }
    }
}
