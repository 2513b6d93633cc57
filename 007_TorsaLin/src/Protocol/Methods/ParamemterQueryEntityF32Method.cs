/*
 * Encodes and decodes one parameter-query unit whose reply holds two counts and a run of
 * length-prefixed strings. GetBuffer writes FN, then the entity's current-minimum and maximum
 * counts, using BitConverter in host byte order. Decompose reads three 16-bit values from offset,
 * then one string for each index from the minimum to the current maximum. It joins the strings
 * with semicolons into SdCardExplorer. GetSdCardExplorerString moves the shared offset through
 * ref, so each string is read where the previous one ended.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.Protocol.Methods
{
    public class ParamemterQueryEntityF32Method : IUnitMethod
    {
        static string summary = String.Empty;

        /// <summary>
        /// These are the default AFN and FN values. Both have setters, and Decompose copies their
        /// current values onto any entity it creates.
        /// </summary>
        byte _afn = 0x0A;

        ushort _fn = 0x0380;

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
            ParameterEntityF32 temEntity = (ParameterEntityF32)entity;
            List<byte> tempList = new List<byte>();
            tempList.AddRange(BitConverter.GetBytes(entity.FN));
            byte[] current = BitConverter.GetBytes(temEntity.SdCardExplorerCurrentMinCount);
            tempList.AddRange(current);
            byte[] max = BitConverter.GetBytes(temEntity.SdCardExplorerMaxCount);
            tempList.AddRange(max);
            byte[] result = tempList.ToArray();
            tempList.Clear();
            return result;
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            // A caller-supplied entity is filled in place and keeps its own AFN and FN; only a
            // newly created entity gets this method's values.
            ParameterEntityF32 tempEntity = entity == null ? new ParameterEntityF32() { AFN = this.AFN, FN = this.FN } : (ParameterEntityF32)entity;
            tempEntity.SdCardExplorerMaxCount = BitConverter.ToUInt16(buff, offset);
            offset += 2;
            tempEntity.SdCardExplorerCurrentMinCount = BitConverter.ToUInt16(buff, offset);
            offset += 2;
            tempEntity.SdCardExplorerCurrnetMaxCount = BitConverter.ToUInt16(buff, offset);
            offset += 2;

            StringBuilder sb = new StringBuilder();
            // The range is inclusive: a minimum of 2 and a current maximum of 4 reads three
            // strings, giving "a;b;c;". A current maximum below the minimum reads none and leaves
            // an empty string.
            for (ushort i = tempEntity.SdCardExplorerCurrentMinCount; i <= tempEntity.SdCardExplorerCurrnetMaxCount; i++)
            {
                sb.Append(GetSdCardExplorerString(buff, ref offset)+";");
            }
            tempEntity.SdCardExplorer = sb.ToString();
            sb.Clear();
            return tempEntity;
        }

        protected string GetSdCardExplorerString(byte[] message, ref int index)
        {
            // One length byte (0–255) comes before each gb2312 string, and index ends just past
            // the string.
            int length = message[index];
            index += 1;
            string result = Encoding.GetEncoding("gb2312").GetString(message, index, length);
            index += length;
            return result;
        }
    }
}
