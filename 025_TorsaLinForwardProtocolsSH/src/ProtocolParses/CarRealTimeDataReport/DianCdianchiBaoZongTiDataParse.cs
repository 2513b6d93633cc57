/*
 * Encodes and decodes the battery pack summary unit with info tag 0x07. It writes the tag and then
 * eleven fields: seven 16-bit values passed through SwapEndian.SwapUInt16 and four single bytes.
 * The layout is 1+2+1+2+2+1+1+2+2+2+1+2, or 19 bytes.
 */
using System;
using System.Collections.Generic;
using TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport;
using TorsaLin.Utilities.Extension;

namespace TorsaLin.Forward.Protocols.SH.ProtocolParses.CarRealTimeDataReport
{
    public class DianCdianchiBaoZongTiDataParse : IParseRealUnit
    {
        public DianCdianchiBaoZongTiDataParse()
        {
            InfoTag = 0x07;
            Summary = "电池包总体数据";
        }

        /// <summary>
        /// Any unit that is not a DianChiBaoZongTiData throws InvalidCastException at this cast.
        /// </summary>
        public byte[] ConvertForward(TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport.BaseRealUnit entity)
        {
            var realEntity = (DianChiBaoZongTiData) entity;
            var list = new List<byte>(50);
            list.Add(realEntity.InfoTag);
            // BitConverter.GetBytes emits the swapped value in host byte order. Decompose undoes
            // this with ReadUshort followed by the same swap, so the swap and the field order must
            // change together in both methods.
            list.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt16(realEntity.GaoYaDianChiDianLiu)));
            // Single-byte fields such as Soc are written as they are, with no swap.
            list.Add(realEntity.Soc);
            list.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt16(realEntity.ShengYuNengLiang)));
            list.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt16(realEntity.DianChiZongDianYa)));
            list.Add(realEntity.DanTiZuiGaoWenDu);
            list.Add(realEntity.DanTiZuiDiWenDu);
            list.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt16(realEntity.DanTiZuiGaoDianYa)));
            list.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt16(realEntity.DanTiZuiDiDianYa)));
            list.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt16(realEntity.JueYuanDianZuZhi)));
            list.Add(realEntity.DianChiJunHenJiHuo);
            list.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt16(realEntity.YeTiRanLiaoXiaoHaoLiang)));
            // The result is 19 bytes; the capacity of 50 does not pad it.
            return list.ToArray();
        }

        /// <summary>
        /// Reads the same 19-byte sequence in the order ConvertForward writes it. The leading tag
        /// is stored without being checked against 0x07.
        /// </summary>
        public BaseRealUnit Decompose(byte[] message, ref int offset)
        {
            return new DianChiBaoZongTiData
            {
                InfoTag = message.ReadByte(ref offset),
                GaoYaDianChiDianLiu = SwapEndian.SwapUInt16(message.ReadUshort(ref offset)),
                Soc = message.ReadByte(ref offset),
                ShengYuNengLiang = SwapEndian.SwapUInt16(message.ReadUshort(ref offset)),
                DianChiZongDianYa = SwapEndian.SwapUInt16(message.ReadUshort(ref offset)),
                DanTiZuiGaoWenDu = message.ReadByte(ref offset),
                DanTiZuiDiWenDu = message.ReadByte(ref offset),
                DanTiZuiGaoDianYa = SwapEndian.SwapUInt16(message.ReadUshort(ref offset)),
                DanTiZuiDiDianYa = SwapEndian.SwapUInt16(message.ReadUshort(ref offset)),
                JueYuanDianZuZhi = SwapEndian.SwapUInt16(message.ReadUshort(ref offset)),
                DianChiJunHenJiHuo = message.ReadByte(ref offset),
                YeTiRanLiaoXiaoHaoLiang = SwapEndian.SwapUInt16(message.ReadUshort(ref offset))
            };
        }

        /// <summary>
        /// 信息ID
        /// </summary>
        public byte InfoTag { get; internal set; }
        public string Summary { get; internal set; }
    }
}
