/*
 * Converts the drive-motor unit, tag 0x04, which is seven bytes: the tag, a one-byte field, a
 * two-byte field, another one-byte field and a final two-byte field. Both directions walk the
 * fields in the same order, and only the two-byte values go through SwapEndian; single bytes are
 * copied as they are.
 */
using TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport;
using System;
using System.Collections.Generic;
 using System.Linq;
 using System.Text;
 using System.Threading.Tasks;  using TorsaLin.Utilities.Extension;

namespace TorsaLin.Forward.Protocols.SH.ProtocolParses.CarRealTimeDataReport
{
    public class QuDongJiDataParse : IParseRealUnit
    {
        public QuDongJiDataParse()
        {
            InfoTag = 0x04;
            Summary = "驱动电机数据";
        }

        public byte[] ConvertForward(BaseRealUnit sourceData)
        {
            var entity = (QuDongJiData) sourceData;
            var buffer = new List<byte>();
            buffer.Add(entity.InfoTag);
            buffer.Add(entity.DianJiKongZhiQiWenDu);
            buffer.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt16(entity.QuDongDianJiZhuanSu)));
            buffer.Add(entity.QuDongDianJiWenDu);
            buffer.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt16(entity.DianJiMuXianDianLiu)));
            return buffer.ToArray();
        }

        public BaseRealUnit Decompose(byte[] message, ref int offset)
        {
            // The reads run in field order inside the initializer, so the offset advances by 1, 1,
            // 2, 1 and 2 bytes, seven in total.
            return new QuDongJiData
            {
                InfoTag = message.ReadByte(ref offset),
                DianJiKongZhiQiWenDu = message.ReadByte(ref offset),
                QuDongDianJiZhuanSu = SwapEndian.SwapUInt16(message.ReadUshort(ref offset)),
                QuDongDianJiWenDu = message.ReadByte(ref offset),
                DianJiMuXianDianLiu = SwapEndian.SwapUInt16(message.ReadUshort(ref offset))
            };
        }

        public byte InfoTag { get; internal set; }
        public string Summary { get; internal set; }
    }
}
