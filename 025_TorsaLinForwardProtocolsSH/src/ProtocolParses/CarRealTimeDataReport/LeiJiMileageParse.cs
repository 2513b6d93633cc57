/*
 * Converts the cumulative mileage unit, tag 0x02, which is five bytes: the tag and a four-byte
 * mileage passed through SwapEndian when written and again when read. Decompose leaves the offset
 * five bytes further on, where the next unit of the real-time report begins.
 */
using TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport;
using System;
using System.Collections.Generic;
 using System.Linq;
 using System.Text;
 using System.Threading.Tasks;  using TorsaLin.Utilities.Extension;

namespace TorsaLin.Forward.Protocols.SH.ProtocolParses.CarRealTimeDataReport
{
    public class LeiJiMileageParse : IParseRealUnit
    {
        public LeiJiMileageParse()
        {
            InfoTag = 0x02;
            Summary = "累计行驶里程";
        }

        public byte[] ConvertForward(BaseRealUnit sourceData)
        {
            var entity = (LeiJiMileage) sourceData;
            var buffer = new List<byte>();
            buffer.Add(entity.InfoTag);
            buffer.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt32(entity.Mileage)));
            return buffer.ToArray();
        }

        public BaseRealUnit Decompose(byte[] message, ref int offset)
        {
            return new LeiJiMileage
            {
                InfoTag = message.ReadByte(ref offset),
                Mileage = SwapEndian.SwapUInt32(message.ReadUInt32(ref offset))
            };
        }

        public byte InfoTag { get; internal set; }
        public string Summary { get; internal set; }
    }
}
