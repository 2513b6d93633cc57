/*
 * Converts the battery-pack high/low temperature unit, tag 0x06, which is a count byte followed by
 * three one-byte fields per pack. ConvertForward derives the count from the list, while Decompose
 * uses the count read from the message to decide how many three-byte entries follow.
 */
using TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport;
using System.Collections.Generic;
 using System.Linq;
 using System.Threading.Tasks;  using TorsaLin.Utilities.Extension;

namespace TorsaLin.Forward.Protocols.SH.ProtocolParses.CarRealTimeDataReport
{
    public class DongLiXuDianChiBaoGaoDiWenDuDataParse : IParseRealUnit
    {
        public DongLiXuDianChiBaoGaoDiWenDuDataParse()
        {
            InfoTag = 0x06;
            Summary = "动力蓄电池包高低温数据";
        }

        public byte[] ConvertForward(BaseRealUnit sourceData)
        {
            var entity = (DongLiXuDianChiBaoGaoDiWenDuData) sourceData;
            var buffer = new List<byte>();
            buffer.Add(entity.InfoTag);
            // The written count comes from List, not from the entity's stored total, and is also
            // stored back on the entity; a null list gives a count of zero and no entries.
            var count = entity.DongLiXuDianChiBaoTotal = (byte) (entity.List != null ? entity.List.Count : 0);
            buffer.Add(count);
            if (entity.List != null)
            {
                for (var index = 0; index < entity.List.Count; index++)
                {
                    var item = entity.List[index];
                    buffer.Add(item.DongLiXuDianChiXuHao);
                    buffer.Add(item.DianChiBaoZuiGaoWenDuData);
                    buffer.Add(item.DianChiBaoZuiDiWenDuData);
                }
            }
            return buffer.ToArray();
        }

        public BaseRealUnit Decompose(byte[] message, ref int offset)
        {
            var entity = new DongLiXuDianChiBaoGaoDiWenDuData();
            entity.InfoTag = message.ReadByte(ref offset);
            entity.DongLiXuDianChiBaoTotal = message.ReadByte(ref offset);
            entity.List = new List<DianChiBaoZuiDiZuiGaoWenDuData>();
            // Each entry takes three bytes, so a count of 2 consumes 1 + 1 + 6 = 8 bytes including
            // the tag and count; the offset ends just past the last entry, where the next unit
            // begins.
            for (var i = 0; i < entity.DongLiXuDianChiBaoTotal; i++)
            {
                var item = new DianChiBaoZuiDiZuiGaoWenDuData();
                item.DongLiXuDianChiXuHao = message.ReadByte(ref offset);
                item.DianChiBaoZuiGaoWenDuData = message.ReadByte(ref offset);
                item.DianChiBaoZuiDiWenDuData = message.ReadByte(ref offset);
                entity.List.Add(item);
            }
            return entity;
        }

        public byte InfoTag { get; internal set; }
        public string Summary { get; internal set; }
    }
}
