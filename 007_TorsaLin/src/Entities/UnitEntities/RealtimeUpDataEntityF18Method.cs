/*
 * Reads and writes the AFN 12 unit carrying TotalRunningTime. GetBuffer appends BitConverter's
 * bytes for that value after the two FN bytes. Decompose hands offset by reference to the
 * ReadUlong extension, so any advance the extension makes is what the caller sees. Ver returns a
 * non-zero value here, unlike the other real-time units.
 */
using System.Collections.Generic;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;
using TorsaLin.Utilities.Extension;

namespace TorsaLin.Entities.UnitEntities
{
    public class RealtimeUpDataEntityF18Method : IUnitMethod
    {
        private byte _AFN = 12;
        public byte AFN { get { return this._AFN; } set { _AFN = value; } }
        private ushort _FN = 514;
        public ushort FN { get { return this._FN; } set { this._FN = value; } }
        public int Ver { get { return 20150204; } }

        private static string summary = "终端累计运行时间";

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return RealtimeUpDataEntityF18Method.summary; }
        }



        public byte[] GetBuffer(IUnitEntity entity)
        {
            var item = (RealtimeUpDataEntityF18)entity;
            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(entity.FN));
            // The number of bytes written depends on TotalRunningTime's type, in host byte order.
            buffList.AddRange(BitConverter.GetBytes(item.TotalRunningTime));

            byte[] buff = buffList.ToArray();
            buffList.Clear();
            buffList = null;
            return buff;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            RealtimeUpDataEntityF18 ety = null;
            if (entity == null)
            {
                // A new entity is created only when none is passed. Otherwise the caller's entity
                // is cast and updated in place.
                ety = new RealtimeUpDataEntityF18();
            }
            else
            {
                ety = (RealtimeUpDataEntityF18)entity;
            }


            // surplusDataLength is not checked before reading.
            ety.TotalRunningTime = buff.ReadUlong(ref offset);

            return ety;
        }
    }
}
