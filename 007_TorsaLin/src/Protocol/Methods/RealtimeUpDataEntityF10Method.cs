/*
 * Builds a request and decodes one six-byte accelerometer reading for a real-time data unit.
 * GetBuffer sends only FN. Decompose copies six bytes from offset into a scratch array and moves
 * offset forward. It then passes the bytes and the entity to ConvertHelper.Accelerometer to fill
 * in.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Protocol.Methods
{
    public class RealtimeUpDataEntityF10Method : IUnitMethod
    {
        static string summary = String.Empty;

        byte _afn = 0x0C;

        ushort _fn = 0x0102;

        /// <summary>
        /// One helper instance per method object, used by every Decompose call on that object.
        /// </summary>
        readonly ConvertHelper convertHepler = new ConvertHelper();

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
            RealtimeUpDataEntityF10 tempEntity = (RealtimeUpDataEntityF10)entity;
            List<byte> tempList = new List<byte>();
            tempList.AddRange(BitConverter.GetBytes(tempEntity.FN));
            byte[] result = tempList.ToArray();
            tempList.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            // A new entity is created here without setting AFN or FN, unlike the parameter-query
            // methods.
            RealtimeUpDataEntityF10 tempEntity = entity == null ? new RealtimeUpDataEntityF10() : (RealtimeUpDataEntityF10)entity;
            // Exactly six remaining bytes are accepted. Fewer return null with offset unchanged.
            if (buff.Length < offset + 6)
            {
                return null;
            }
            byte[] tempData = new byte[6];
            Buffer.BlockCopy(buff, offset, tempData, 0, 6);
            // offset already points past the reading before conversion, so the helper works only
            // on the copy.
            offset += 6;
            convertHepler.Accelerometer(tempData, ref tempEntity);

            return tempEntity;
        }
    }
}
