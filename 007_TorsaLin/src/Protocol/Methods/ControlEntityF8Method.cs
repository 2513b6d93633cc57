/*
 * Encodes the current local clock time as seven packed-decimal bytes after the entity's FN.
 * GetBuffer also stamps that time into the entity as a side effect. Decompose reads no bytes and
 * only supplies or casts the entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Entities.UnitEntities;

namespace TorsaLin.Protocol.Methods
{
    public class ControlEntityF8Method : IUnitMethod
    {
        private byte _afn = 5;
        public byte AFN
        {
            get
            {
                return this._afn;
            }
            set
            {
                this._afn = value;
            }
        }

        private ushort _fn = 128;
        public ushort FN
        {
            get
            {
                return this._fn;
            }
            set
            {
                this._fn = value;
            }
        }

        public int Ver
        {
            get { return 0; }
        }

        private static string summary = string.Empty;
        public string Summary
        {
            get
            {
                return summary;
            }
        }

        public byte[] GetBuffer(IUnitEntity entity)
        {
            ControlEntityF8 parameter = (ControlEntityF8)entity;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(BitConverter.GetBytes(entity.FN));

            // DateTime.Now is taken once and also stored in CurrentTime, so the entity records
            // exactly the time that was sent.
            DateTime date = parameter.CurrentTime = DateTime.Now;
            byte[] timeBuffer = new byte[7];
            // Only the last two year digits are kept, so they fit one packed-decimal byte.
            int x = date.Year % 100;
            // Each field becomes binary-coded decimal, with the tens digit in the high nibble and
            // the units in the low nibble. Example: minute 47 gives (4 << 4) + 7 = 71, which is
            // 0x47.
            int x1 = (byte)(x / 10 << 4) + (byte)(x % 10);//其中（BYTE）（nYearCount%10）是年的个位
            // GetBytes on an int puts the lowest byte first on a little-endian machine, so index 0
            // holds the packed value, which for 0 to 99 is at most 0x99.
            timeBuffer[0] = BitConverter.GetBytes(x1)[0];
            int x2 = (byte)(date.Month / 10 << 4) + (byte)(date.Month % 10);//其中（BYTE）（sttCurDate.wMonth%10）是月的个位
            timeBuffer[1] = BitConverter.GetBytes(x2)[0];
            int x3 = (byte)(date.Day / 10 << 4) + (byte)(date.Day % 10);//其中（BYTE）（sttCurDate.wDay%10）是日期的个位
            timeBuffer[2] = BitConverter.GetBytes(x3)[0];
            int x4 = (byte)(date.Hour / 10 << 4) + (byte)(date.Hour % 10);//其中（BYTE）（sttCurDate.wHour%10）是小时的个位
            timeBuffer[3] = BitConverter.GetBytes(x4)[0];
            int x5 = (byte)(date.Minute / 10 << 4) + (byte)(date.Minute % 10);//其中（BYTE）（sttCurDate.wMinute%10）是分钟的个位
            timeBuffer[4] = BitConverter.GetBytes(x5)[0];
            int x6 = (byte)(date.Second / 10 << 4) + (byte)(date.Second % 10);//其中（BYTE）（sttCurDate.wSecond%10）是秒钟的个位
            timeBuffer[5] = BitConverter.GetBytes(x6)[0];
            // The seventh byte is always written as zero.
            timeBuffer[6] = 0x00;
            buffer.AddRange(timeBuffer);
            byte[] result = buffer.ToArray();
            buffer.Clear();
            return result;
        }

        /// <summary>
        /// Reads nothing from buff and leaves offset unchanged; CurrentTime is not recovered from
        /// the buffer.
        /// </summary>
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ControlEntityF8 fnObj;
            if (entity == null)
            {
                fnObj = new ControlEntityF8()
                {
                    AFN = this.AFN,
                    FN = this.FN,
                };
            }
            else
            {
                fnObj = (ControlEntityF8)entity;
            }
            return fnObj;
        }
    }
}
