/*
 * Parses the AFN 32 fault list. The layout is a count byte, then for each fault: an event flag, a
 * five-byte begin time, a five-byte end-time slot, a code-length byte and that many code bytes.
 * Decompose walks a local index and writes it back to offset only at the end, so the caller's
 * position moves once, past every record. No remaining-length checks are made against
 * surplusDataLength.
 */
using System.Collections.Generic;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;
using TorsaLin.Protocol.Methods;

namespace TorsaLin.Entities.UnitEntities
{

    public class VehicleFaultEntityF1Method : IUnitMethod
    {
        private byte _AFN = 32;
        public byte AFN { get { return this._AFN; } set { _AFN = value; } }
        private ushort _FN = 1;
        public ushort FN { get { return this._FN; } set { this._FN = value; } }
        public int Ver { get { return 1; } }

        private static string summary = string.Empty;

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return VehicleFaultEntityF1Method.summary; }
        }



        public byte[] GetBuffer(IUnitEntity entity)
        {
            var item = (VehicleFaultEntityF1)entity;
            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(entity.FN));

            byte[] buff = buffList.ToArray();
            buffList.Clear();

            buffList = null;
            throw new NotImplementedException("没有实现方法,无法进行数据单元转换操作");
        }

        /// <summary>
        /// One ConvertHelper is reused across all Decompose calls on this instance for the
        /// five-byte time fields.
        /// </summary>
        ConvertHelper convert = new ConvertHelper();
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            VehicleFaultEntityF1 ety = null;
            if (entity == null)
            {
                ety = new VehicleFaultEntityF1();
            }
            else
            {
                ety = (VehicleFaultEntityF1)entity;
            }



            var idx = offset;
            // The count is a single byte, so there are at most 255 records. A count of zero yields
            // an empty array and moves offset by one.
            var faultNum = buff[idx];
            idx += 1;
            var entities = new Fault[faultNum];
            
            for (int i = 0; i < faultNum; i++)
            {
                entities[i].EventFlag = buff[idx];
                idx += 1;
                entities[i].BeginTime = convert.ParsingDateTime(buff, idx);
                
                idx += 5;
                // Only flags 0x01 and 0x02 keep an end time. Every other flag still occupies the
                // five-byte slot, so idx moves by 5 either way and the record layout stays fixed.
                if (entities[i].EventFlag==0x01 || entities[i].EventFlag==0x02)
                {
                    entities[i].EndlessTime = convert.ParsingDateTime(buff, idx);
                    idx += 5;
                }
                else
                {
                    idx += 5;//停止时间没有意义
                }
                // The code length is read per record; the next record starts right after that many
                // bytes.
                var codeLength = (buff[idx]);
                idx += 1;
                var faultBuff = new byte[codeLength];
                // Code bytes are decoded only when at least five are present. Shorter codes are
                // skipped over, leaving SPN, FMI, SA and FaultCode at their defaults.
                if(codeLength>=5)
                {
                    Array.Copy(buff, idx, faultBuff, 0, 5);
                    // SPN is 19 bits: bytes 0 and 1 are its low 16 bits, and the top three bits of
                    // byte 2 are bits 16 to 18. Example: bytes 0x34, 0x12, 0xA5 give 5*65536 +
                    // 0x12*256 + 0x34 = 332340, and FMI = 0xA5 & 0x1F = 5.
                    entities[i].SPN = (faultBuff[2] >> 5) * 65536 + faultBuff[1] * 256 + faultBuff[0];
                    entities[i].FMI = (faultBuff[2] & 0x1f);
                    entities[i].SA = faultBuff[4];
                    // FaultCode is the hex of the whole faultBuff, two uppercase characters per
                    // byte, with BitConverter's dashes removed.
                    entities[i].FaultCode = BitConverter.ToString(faultBuff).Replace("-",string.Empty);
                }
                // idx advances by the declared length whatever was decoded, which keeps the next
                // record aligned.
                idx += codeLength;
            }
            ety.FaultEnities = entities;
            // offset is written only after the whole list is read. An exception midway leaves the
            // caller's offset untouched.
            offset = idx;
            return ety;
        }
    }
}
