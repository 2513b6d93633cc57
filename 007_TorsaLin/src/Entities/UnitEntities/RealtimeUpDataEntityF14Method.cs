/*
 * Parses the AFN 12 real-time unit that carries one status byte. Decompose either fills the entity
 * it is given or creates a new one. It stores the byte at offset in AerialStatus and advances
 * offset by one. surplusDataLength is ignored.
 */
using System.Collections.Generic;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;

namespace TorsaLin.Entities.UnitEntities
{
    public class RealtimeUpDataEntityF14Method : IUnitMethod
    {
        private byte _AFN = 12;
        public byte AFN { get { return this._AFN; } set { _AFN = value; } }
        private ushort _FN = 288;
        public ushort FN { get { return this._FN; } set { this._FN = value; } }
        public int Ver { get { return 0; } }

        /// <summary>
        /// The static summary text is shared by every instance and returned by Summary.
        /// </summary>
        private static string summary = "GPS天线状态";

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return RealtimeUpDataEntityF14Method.summary; }
        }



        public byte[] GetBuffer(IUnitEntity entity)
        {
            var item = (RealtimeUpDataEntityF14)entity;
            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(entity.FN));

            byte[] buff = buffList.ToArray();
            buffList.Clear();

            buffList = null;
            throw new NotImplementedException("没有实现方法,无法进行数据单元转换操作");
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            RealtimeUpDataEntityF14 ety = null;
            if (entity == null)
            {
                ety = new RealtimeUpDataEntityF14();
            }
            else
            {
                ety = (RealtimeUpDataEntityF14)entity;
            }

            // There is no length check here. An offset at or past the end of buff throws
            // IndexOutOfRangeException rather than returning null as the fixed-width readers do.
            ety.AerialStatus = buff[offset];
            offset += 1;
            return ety;
        }
    }
}
