/*
 * Decodes a pass-through unit (FN defaults to 0x0208). Its body is a version byte, a mode byte, a
 * length-flag byte, a 2-byte length and then that many content bytes. Decompose checks that the
 * whole variable-length record is present before it reads anything. It then copies the fields into
 * the entity and advances the shared offset past the record. GetBuffer emits only the entity's FN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
namespace TorsaLin.Protocol.Methods
{
    public class RealtimeUpDataEntityF20Method : IUnitMethod
    {
        private byte _afn = 0x0C;
        public byte AFN
        {
            get { return _afn; }
            set { _afn = value; }
        }
        private ushort _fn = 0x0208;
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
        
        public byte[] GetBuffer(IUnitEntity entity)
        {
            RealtimeUpDataEntityF20 unit = (RealtimeUpDataEntityF20)entity;

            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(unit.FN));

            byte[] buff = buffList.ToArray();

            buffList.Clear();
            return buff;
        }
        
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            RealtimeUpDataEntityF20 unit;
            if (entity == null)
            {
                unit = new RealtimeUpDataEntityF20();
            }
            else
            {
                unit = (RealtimeUpDataEntityF20)entity;
            }

            // The first test makes sure the 5 fixed bytes exist before the length at offset+3 is
            // read. Because || short-circuits, ToUInt16 never reads past the end. Example: a
            // length value of 3 needs offset+8 bytes, or null is returned with the offset
            // unchanged.
            if (buff.Length < offset + 5 || buff.Length < offset + 5 + BitConverter.ToUInt16(buff, offset + 3))
            {
                return null;
            }


            // 数据透传协议版本
            unit.PassthroughVersion = buff[offset];
            offset += 1;

            // 数据透传方式
            unit.PassthroughMode = buff[offset];
            offset += 1;

            // 数据透传上下文
            List<byte> buffList = new List<byte>();

            // 长度标志
            buffList.Add(buff[offset]);
            offset += 1;

            // 长度值
            ushort len = BitConverter.ToUInt16(buff, offset);
            offset += 2;

            // 数据内容
            byte[] buffTemp = new byte[len];
            // len is the same value that was range-checked above, so this copy stays inside buff.
            Buffer.BlockCopy(buff, offset, buffTemp, 0, len);
            buffList.AddRange(buffTemp);
            // PassthroughContext keeps the length-flag byte followed by the content, but not the
            // two length bytes, so it is len+1 bytes long. With len 3 it holds 4 bytes, and the
            // offset ends 8 past where it started.
            unit.PassthroughContext = buffList.ToArray();
            offset += len;
            buffList.Clear();
            
            return unit;
        }
    }
}
