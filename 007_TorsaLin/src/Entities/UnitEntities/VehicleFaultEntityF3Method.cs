/*
 * Parses the AFN 32 unit that carries a four-byte status word. Decompose reuses or creates the
 * entity, reads an unsigned 32-bit value at offset in host byte order into Status and advances
 * offset by four. No remaining-length check is made, so a short buffer surfaces as an exception
 * from BitConverter rather than a null result.
 */
using System.Collections.Generic;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;

namespace TorsaLin.Entities.UnitEntities
{
    public class VehicleFaultEntityF3Method : IUnitMethod
    {
        private byte _AFN = 32;
        public byte AFN { get { return this._AFN; } set { _AFN = value; } }
        private ushort _FN = 4;
        public ushort FN { get { return this._FN; } set { this._FN = value; } }
        public int Ver { get { return 0; } }

        private static string summary = string.Empty;

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return VehicleFaultEntityF3Method.summary; }
        }



        public byte[] GetBuffer(IUnitEntity entity)
        {
            var item = (VehicleFaultEntityF3)entity;
            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(entity.FN));

            byte[] buff = buffList.ToArray();
            buffList.Clear();

            buffList = null;
            throw new NotImplementedException("没有实现方法,无法进行数据单元转换操作");
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            VehicleFaultEntityF3 ety = null;
            if (entity == null)
            {
                ety = new VehicleFaultEntityF3();
            }
            else
            {
                // A non-null entity of another type makes this cast throw InvalidCastException.
                ety = (VehicleFaultEntityF3)entity;
            }

            ety.Status = BitConverter.ToUInt32(buff, offset);
            offset += 4;
            return ety;
        }
    }
}
