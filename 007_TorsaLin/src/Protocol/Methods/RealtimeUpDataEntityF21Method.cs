/*
 * Decodes a unit (FN defaults to 0x0210) that carries a 16-byte digest, a 1-byte count, and that
 * many values read by ConvertHelper.Anglog, which advances the offset itself. Besides the parsed
 * fields, Decompose builds a raw copy of the consumed bytes into DynamicData and sets
 * IsHasDynamic. GetBuffer emits only the entity's FN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
namespace TorsaLin.Protocol.Methods
{
    public class RealtimeUpDataEntityF21Method : IUnitMethod
    {
        private byte _afn = 0x0C;
        public byte AFN
        {
            get { return _afn; }
            set { _afn = value; }
        }
        private ushort _fn = 0x0210;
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
            RealtimeUpDataEntityF21 unit = (RealtimeUpDataEntityF21)entity;

            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(unit.FN));

            byte[] buff = buffList.ToArray();

            buffList.Clear();
            return buff;
        }
        ConvertHelper convertHepler = new ConvertHelper();
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            RealtimeUpDataEntityF21 unit;
            if (entity == null)
            {
                unit = new RealtimeUpDataEntityF21();
            }
            else
            {
                unit = (RealtimeUpDataEntityF21)entity;
            }

            // Only the 17 fixed bytes are checked here. How far the values reach depends on how
            // many bytes Anglog reads for each one.
            if (buff.Length < offset + 17)
            {
                return null;
            }

            // mark records where the unit starts, so the consumed span can be copied into
            // DynamicData at the end.
            int mark = offset;
            // 客户端dbc 文件名md5码
            byte[] md5ValueBuff = new byte[16];
            Buffer.BlockCopy(buff, offset, md5ValueBuff, 0, 16);
            string md5ValueStr = BitConverter.ToString(md5ValueBuff);
            // BitConverter.ToString joins byte pairs with dashes. Removing the dashes leaves 32
            // uppercase hex characters.
            unit.ClientDbcmd5Value = md5ValueStr.Replace("-", string.Empty);
            offset += 16;


            // dbc 变量数
            int DBCVariableNameCount = buff[offset];
            offset += 1;
            unit.DBCVariableNameCount= DBCVariableNameCount;

            // 客户端动态数据](长度可变，若该数据组的元素个数为0，长度为0，按具体情况定义)

            int count = DBCVariableNameCount;
            // An existing array is reused when it holds at least count elements, so any elements
            // beyond count keep their previous values. Otherwise a new array of exactly count
            // elements is allocated.
            unit.Data = (unit.Data == null || unit.Data.Length < count) ? new Decimal[DBCVariableNameCount] : unit.Data;

            for (int i = 0; i < count; i++)
                unit.Data[i] = convertHepler.Anglog(buff, ref offset);

            unit.IsHasDynamic = true;

            // 写入dynamic Data
            int tempLen = offset;
            // This array is one byte longer than the consumed span. It holds the 17 header bytes,
            // a zero byte inserted at index 17, and then the value bytes. Example: a count of 0
            // consumes 17 bytes and gives an 18-byte array, and the last copy has length 0.
            byte[] data = new byte[tempLen - mark + 1];

            Buffer.BlockCopy(buff, mark, data, 0, 17);  // 复制前一部分
            data[17] = 0;
            Buffer.BlockCopy(buff, mark + 17, data, 18, tempLen - (mark + 17));

            unit.DynamicData = data;
            
            return unit;
        }
    }
}
