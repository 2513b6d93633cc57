/*
 * Decodes a unit (FN defaults to 0x40) made of one alarm-type byte followed by a 6-byte block. The
 * type byte is stored directly on the entity. The block is copied out and passed with the entity
 * to ConvertHelper.GetAlarmDateInfor. GetBuffer writes only the entity's FN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
namespace TorsaLin.Protocol.Methods
{
    public class RealtimeUpDataEntityF7Method : IUnitMethod
    {
        private byte _afn = 0x0C;
        public byte AFN
        {
            get { return _afn; }
            set { _afn = value; }
        }
        private ushort _fn = 0x40;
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
        /// The output is always two bytes holding the entity's FN.
        /// </summary>
        public byte[] GetBuffer(IUnitEntity entity)
        {
            RealtimeUpDataEntityF7 unit = (RealtimeUpDataEntityF7)entity;

            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(unit.FN));

            byte[] buff = buffList.ToArray();

            buffList.Clear();
            return buff;
        }
        ConvertHelper convertHepler = new ConvertHelper();
        /// <summary>
        /// A supplied entity must be a RealtimeUpDataEntityF7, or the cast throws; when entity is
        /// null, a new one is created.
        /// </summary>
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            RealtimeUpDataEntityF7 unit;
            if (entity == null)
            {
                unit = new RealtimeUpDataEntityF7();
            }
            else
            {
                unit = (RealtimeUpDataEntityF7)entity;
            }
            // All 7 bytes are checked up front, so the type byte and the block are both present
            // before either is read.
            if (buff.Length < offset + 7)
            {
                return null;
            }
            // 预警类型
            unit.AlarmType = buff[offset];
            offset += 1;

            byte[] AlarmDateInforBuff = new byte[6];
            Buffer.BlockCopy(buff, offset, AlarmDateInforBuff, 0, 6);
            // The offset moves past the block before the helper runs. The helper works on the
            // copy, so this order does not change what it reads.
            offset += 6;
            // unit is passed by ref, so the returned instance is whatever the helper leaves in it.
            convertHepler.GetAlarmDateInfor(AlarmDateInforBuff, ref unit);

            return unit;
        }
    }
}
