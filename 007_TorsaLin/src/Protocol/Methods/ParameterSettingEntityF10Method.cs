/*
 * Reads and writes the AFN 0x04 unit that carries CameraTimespan. GetBuffer appends BitConverter's
 * bytes for that value after the FN. Decompose always reads exactly two bytes at offset as an
 * unsigned 16-bit value and advances offset by two. GetBuffer's output therefore matches Decompose
 * when CameraTimespan is a 16-bit type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;

namespace TorsaLin.Protocol.Methods
{
    public class ParameterSettingEntityF10Method : IUnitMethod
    {
        private byte _afn = 0x04;
        public byte AFN { get { return this._afn; } set { _afn = value; } }

        private ushort _fn = 258;
        public ushort FN { get { return this._fn; } set { this._fn = value; } }
        public int Ver { get { return 0; } }

        private static string summary = string.Empty;

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return ParameterSettingEntityF10Method.summary; }
        }



        public byte[] GetBuffer(IUnitEntity entity)
        {
            // A non-null entity that is not a ParameterEntityF10 makes the cast throw.
            var item = (ParameterEntityF10)entity;
            List<byte> buff = new List<byte>();
            buff.AddRange(BitConverter.GetBytes(entity.FN));
            buff.AddRange(BitConverter.GetBytes(item.CameraTimespan));
            var result = buff.ToArray();
            buff.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParameterEntityF10 result = null;
            if (entity == null)
            {
                // The new entity is stamped with this instance's current AFN and FN, which the
                // setters can change.
                result = new ParameterEntityF10()
                {
                    FN = this.FN,
                    AFN = this.AFN,
                };
            }
            else
            {
                result = (ParameterEntityF10)entity;
            }

            // No remaining-length check is made. Fewer than two bytes at offset makes ToUInt16
            // throw. surplusDataLength is unused.
            result.CameraTimespan = BitConverter.ToUInt16(buff, offset);
            offset += 2;
            return result;
        }
    }
}
