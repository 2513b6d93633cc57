/*
 * Builds and parses the vehicle alarm message, type 3: the shared header, a six-byte collection
 * time, then alarm groups until the message ends. Each group is a tag byte, a signal count and
 * three bytes per signal. Unlike the real-time report, every group is handled inline here rather
 * than through per-tag parsers.
 */
using TorsaLin.Forward.Protocols.SH.Entities;
using TorsaLin.Forward.Protocols.SH.Entities.CarErrorData;
using System.Collections.Generic;
 using System.Threading.Tasks;  using TorsaLin.Utilities.Extension;

namespace TorsaLin.Forward.Protocols.SH.ProtocolParses
{
    public class CheLiangBaoJingDataParse : SHBaseForwardDBConvert, IForwardDBConvert, IForwardTarget
    {
        public CheLiangBaoJingDataParse()
        {
            MessageType = 3;
            TargetDBType = 3;
        }

        public int TargetDBType { get; set; }


        public byte[] ConvertForward(BaseForwardProtocol sourceData)
        {
            var entity = (CheLiangBaoJingData)sourceData;
            var buffer = new List<byte>(200);
            CreateHeader(buffer, entity);
            var bodyBeginIndex = buffer.Count;
            buffer.AddRange(entity.DataCollectTime);
            if (entity.ErrorDataList != null)
            {
                for (var i = 0; i < entity.ErrorDataList.Count; i++)
                {
                    var item = entity.ErrorDataList[i];
                    buffer.Add(item.InfoTag);
                    // The count written is the stored BaoJingXinHaoTotal, not List.Count, so
                    // whoever fills the entity must keep the two equal; List must not be null even
                    // when the count is zero.
                    buffer.Add(item.BaoJingXinHaoTotal);
                    for (var j = 0; j < item.List.Count; j++)
                    {
                        buffer.Add(item.List[j].BaoJingXinHaoNo);
                        buffer.Add(item.List[j].BaoJingXinHaoValue);
                        buffer.Add(item.List[j].Level);
                    }
                }
            }
            CreateMessageEndless(buffer, bodyBeginIndex);
            return buffer.Escape();
        }

        public BaseForwardProtocol Decompose(byte[] message, ref int offset)
        {
            var entity = new CheLiangBaoJingData();

            ParsingMessageHeader(entity, message, ref offset);
            var bodyItemIndex = offset;
            entity.DataCollectTime = message.ReadBytes(ref offset, 6);
            entity.ErrorDataList = new List<BaseErrorDataUnit>();
            // Groups are read while more than three bytes remain, which leaves the trailing
            // checksum and end byte untouched; any tag value is accepted.
            while ((message.Length - offset) > 3)
            {
                var item = new BaseErrorDataUnit();
                item.InfoTag = message.ReadByte(ref offset);
                item.BaoJingXinHaoTotal = message.ReadByte(ref offset);
                item.List = new List<BaoJingXinHaoDataUnit>();
                // The stored count decides how many signals follow, so a group with count 2 takes
                // 2 + 2 * 3 = 8 bytes.
                for (var i = 0; i < item.BaoJingXinHaoTotal; i++)
                {
                    item.List.Add(new BaoJingXinHaoDataUnit
                    {
                        BaoJingXinHaoNo = message.ReadByte(ref offset),
                        BaoJingXinHaoValue = message.ReadByte(ref offset),
                        Level = message.ReadByte(ref offset)
                    });
                }
                entity.ErrorDataList.Add(item);
            }
            return entity;
        }

        public double Ver { get { return 0.4; } }
        public string Summary { get { return " 车辆实时上报"; } }
    }
}
