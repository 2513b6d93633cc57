/*
 * Builds requests for one slice of an uploaded file and decodes replies that carry that slice.
 * GetBuffer writes FN, then a length-prefixed gb2312 file name only when the begin index equals 1,
 * then the begin and end indices. Decompose reads the maximum size and the begin and end indices
 * as 32-bit values. It checks the range against the bytes left in buff, then copies the bytes of
 * the inclusive range into UploadFileData.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Protocol.Methods
{
    public class ParamemterQueryEntityF33Method : IUnitMethod
    {
        static string summary = String.Empty;

        byte _afn = 0x0A;

        ushort _fn = 0x0401;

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
            ParameterEntityF33 temEntity = (ParameterEntityF33)entity;
            List<byte> tempList = new List<byte>();
            tempList.AddRange(BitConverter.GetBytes(temEntity.FN));
            byte[] fileName;
            // Only a request whose begin index is 1 carries the file name. Any other request is
            // just FN followed by the two indices.
            if (temEntity.UploadFileBeginByteIndex == 1)
            {
                fileName = Encoding.GetEncoding("gb2312").GetBytes(temEntity.UploadFileName);
                tempList.Add((byte)fileName.Length);
                tempList.AddRange(fileName);
            }
            byte[] beginIndex = BitConverter.GetBytes(temEntity.UploadFileBeginByteIndex);
            tempList.AddRange(beginIndex);
            byte[] endIndex = BitConverter.GetBytes(temEntity.UploadFileEndByteIndex);
            tempList.AddRange(endIndex);
            byte[] result = tempList.ToArray();
            tempList.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            ParameterEntityF33 tempEntity = entity == null ? new ParameterEntityF33() { AFN = this.AFN, FN = this.FN } : (ParameterEntityF33)entity;
            tempEntity.UploadFileMaxSize = BitConverter.ToUInt32(buff, offset);
            offset += 4;
            tempEntity.UploadFileBeginByteIndex = BitConverter.ToUInt32(buff, offset);
            offset += 4;
            tempEntity.UploadFileEndByteIndex = BitConverter.ToUInt32(buff, offset);
            offset += 4;
            // The range is inclusive, so begin 0 and end 99 give a 100-byte slice, and at least
            // 100 bytes must remain after the header. When null is returned, the 12 header bytes
            // have already been taken from offset.
            if (tempEntity.UploadFileEndByteIndex < tempEntity.UploadFileBeginByteIndex
                || tempEntity.UploadFileEndByteIndex - tempEntity.UploadFileBeginByteIndex >= (uint)(buff.Length - offset))
            {
                return null;
            }
            // This runs only after the checks above, so end minus begin is below the bytes
            // remaining, and the copy of end-begin+1 bytes stays inside buff.
            int length = (int)(tempEntity.UploadFileEndByteIndex - tempEntity.UploadFileBeginByteIndex) + 1;
            byte[] data = new byte[length];
            Buffer.BlockCopy(buff, offset, data, 0, length);
            tempEntity.UploadFileData = data;
            offset += length;
            return tempEntity;
        }
    }
}
