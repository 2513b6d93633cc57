/*
 * Converts a location unit between its entity and the 18-byte form used inside a real-time report.
 * That form is the tag, a status byte, longitude and latitude as four bytes each, speed and
 * direction as two bytes each, then four reserved bytes. ConvertForward and Decompose handle the
 * fields in the same order and pass each multi-byte value through SwapEndian both ways, so a round
 * trip returns the same values. CarRealTimeReportParse finds this class by its tag 0x03 and calls
 * it for each matching unit.
 */
using TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport;
using System;
using System.Collections.Generic;
 using System.Linq;
 using System.Text;
 using System.Threading.Tasks;  using TorsaLin.Utilities.Extension;

namespace TorsaLin.Forward.Protocols.SH.ProtocolParses.CarRealTimeDataReport
{
    public class DingWeiDataParse : IParseRealUnit
    {
        public DingWeiDataParse()
        {
            InfoTag = 0x03;
            Summary = "定位数据";
        }

        public byte[] ConvertForward(BaseRealUnit sourceData)
        {
            var entity = (DingWeiData) sourceData;
            var buffer = new List<byte>(50);
            buffer.Add(entity.InfoTag);
            buffer.Add(entity.DingWeiStatus);
            buffer.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt32(entity.Longitude)));
            buffer.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt32(entity.Latitude)));
            buffer.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt16(entity.Speed)));
            buffer.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt16(entity.Direction)));
            // The reserved field always takes exactly four bytes: a null YuLiu gives four zeros, a
            // two-byte one is zero-padded, and a six-byte one keeps only its first four.
            var res = new byte[4];
            if (entity.YuLiu != null)
            {
                var temp = entity.YuLiu;
                Buffer.BlockCopy(temp, 0, res, 0, Math.Min(res.Length, temp.Length));
            }
            buffer.AddRange(res);
            return buffer.ToArray();
        }

        public BaseRealUnit Decompose(byte[] message, ref int offset)
        {
            return new DingWeiData
            {
                InfoTag = message.ReadByte(ref offset),
                DingWeiStatus = message.ReadByte(ref offset),
                Longitude = SwapEndian.SwapUInt32(message.ReadUInt32(ref offset)),
                Latitude = SwapEndian.SwapUInt32(message.ReadUInt32(ref offset)),
                Speed = SwapEndian.SwapUInt16(message.ReadUshort(ref offset)),
                Direction = SwapEndian.SwapUInt16(message.ReadUshort(ref offset)),
                YuLiu = message.ReadBytes(ref offset, 4)
            };
        }

        public byte InfoTag { get; internal set; }
        public string Summary { get; internal set; }
    }
}
