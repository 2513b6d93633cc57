/*
 * Reads and writes the AFN 0x04 unit carrying IdcFileName as a one-byte length followed by
 * GB2312-encoded bytes. After the FN prefix, both directions use the same layout, and Decompose
 * advances offset by 1 plus the length. A new entity takes this instance's AFN and FN; a supplied
 * one is cast and filled in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;

namespace TorsaLin.Protocol.Methods
{
    public class ParameterSettingEntityF11Method : IUnitMethod
    {
        private byte _afn = 0x04;
        public byte AFN { get { return this._afn; } set { _afn = value; } }

        private ushort _fn = 260;
        public ushort FN { get { return this._fn; } set { this._fn = value; } }
        public int Ver { get { return 0; } }

        private static string summary = string.Empty;

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return ParameterSettingEntityF11Method.summary; }
        }




        public byte[] GetBuffer(IUnitEntity entity)
        {
            var item = (ParameterEntityF11)entity;
            List<byte> buff = new List<byte>();
            buff.AddRange(BitConverter.GetBytes(entity.FN));
            // The length prefix counts encoded bytes, where each Chinese character takes two in
            // GB2312. A null name makes GetBytes throw ArgumentNullException.
            var bdevicever = System.Text.Encoding.GetEncoding("gb2312").GetBytes(item.IdcFileName);
            // Names over 255 bytes wrap in the byte cast. For example, 260 bytes is written as
            // length 4 while all 260 bytes are appended.
            buff.Add((byte)bdevicever.Length);
            buff.AddRange(bdevicever);
            var result = buff.ToArray();
            buff.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParameterEntityF11 result = null;
            if (entity == null)
            {
                result = new ParameterEntityF11()
                {
                    FN = this.FN,
                    AFN = this.AFN,
                };
            }
            else
            {
                result = (ParameterEntityF11)entity;
            }

            #region//工作档案文件名

            // A zero length gives an empty IdcFileName and consumes only the length byte.
            var nameNum = buff[offset];
            offset += 1;
            // If the length byte exceeds the bytes left in buff, GetString throws instead of
            // returning null.
            result.IdcFileName = System.Text.Encoding.GetEncoding("gb2312").GetString(buff, offset, nameNum);
            offset += nameNum;

            #endregion

            return result;
        }
    }
}
