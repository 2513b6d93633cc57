/*
 * Decodes a unit (FN defaults to 0x08) made of a fixed 5-byte status block. Decompose passes the
 * block and the entity to ConvertHelper.GetCarState, also keeps the raw bytes on the entity, and
 * advances the shared offset by five. GetBuffer writes only the entity's FN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
namespace TorsaLin.Protocol.Methods
{
    public class RealtimeUpDataEntityF4Method : IUnitMethod
    {
        private byte _afn = 0x0C;
        public byte AFN
        {
            get { return _afn; }
            set { _afn = value; }
        }
        private ushort _fn = 0x08;
        public ushort FN
        {
            get { return _fn; }
            set { _fn = value; }
        }
        /// <summary>
        /// This unit reports Ver 1, while the other units in this group report 0.
        /// </summary>
        public int Ver
        {
            get { return 1; }
        }
        private static string summary = string.Empty;
        public string Summary
        {
            get { return summary; }
        }
       
        
        /// <summary>
        /// The output is always two bytes: the entity's FN in host byte order.
        /// </summary>
        public byte[] GetBuffer(IUnitEntity entity)
        {
            RealtimeUpDataEntityF4 unit = (RealtimeUpDataEntityF4)entity;

            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(unit.FN));

            byte[] buff = buffList.ToArray();

            buffList.Clear();
            return buff;
        }
        ConvertHelper convertHepler = new ConvertHelper();
        /// <summary>
        /// A supplied entity must be a RealtimeUpDataEntityF4, or the cast throws. If fewer than 5
        /// bytes remain, the method returns null and does not move the offset.
        /// </summary>
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            RealtimeUpDataEntityF4 unit;
            if (entity == null)
            {
                unit = new RealtimeUpDataEntityF4();
            }
            else
            {
                unit = (RealtimeUpDataEntityF4)entity;
            }

            if (buff.Length < offset + 5)
            {
                return null;
            }
            byte[] carStateBuff = new byte[5];
            Buffer.BlockCopy(buff, offset, carStateBuff, 0, 5);

            // unit is passed by ref, so the helper may replace the instance that receives
            // StatusData below.
            convertHepler.GetCarState(carStateBuff,ref unit);

            // The same array that was passed to the helper is stored as StatusData; it is not a
            // fresh copy.
            unit.StatusData = carStateBuff;
            offset += 5;
            return unit;
        }
    }
}
