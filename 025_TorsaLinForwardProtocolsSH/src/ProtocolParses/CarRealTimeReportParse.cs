/*
 * Builds and parses the real-time report message, type 2: the shared header, a six-byte collection
 * time, then a run of units that each start with their tag byte. The constructor registers the
 * IParseRealUnit types found in this assembly by their tag. Both directions send each unit to the
 * parser registered for its tag, so adding a unit type needs a new parser class with a
 * parameterless constructor.
 */
using TorsaLin.Forward.Protocols.SH.Entities;
using TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport;
using TorsaLin.Forward.Protocols.SH.ProtocolParses.CarRealTimeDataReport;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
 using System.Threading.Tasks;  using TorsaLin.Utilities.Extension;

namespace TorsaLin.Forward.Protocols.SH.ProtocolParses
{
    public class CarRealTimeReportParse : SHBaseForwardDBConvert, IForwardDBConvert, IForwardTarget
    {
        /// <summary>
        /// 车辆实时单元解析字典
        /// </summary>
        protected ConcurrentDictionary<byte, IParseRealUnit> RealUnitParseDic = new ConcurrentDictionary<byte, IParseRealUnit>();

        public CarRealTimeReportParse()
        {
            MessageType = 2;
            TargetDBType = 2;

            // Reflection creates one instance per implementing type; TryAdd keeps the first parser
            // seen for a tag and drops later ones with the same tag without error.
            GetType().Assembly.GetTypes()
                .Where(p => p.GetInterface(typeof(IParseRealUnit).FullName) != null).Select(p => (IParseRealUnit)System.Activator.CreateInstance(p))
                .ToList().ForEach(o => RealUnitParseDic.TryAdd(o.InfoTag, o));
        }

        public int TargetDBType { get; set; }



        public byte[] ConvertForward(BaseForwardProtocol sourceData)
        {
            var entity = (CarRealTimeReport)sourceData;
            var buffer = new List<byte>(200);
            CreateHeader(buffer, entity);
            var bodyBeginIndex = buffer.Count;
            buffer.AddRange(entity.DataCollectTime);

            if (entity.RealUnit != null)
            {
                for (var i = 0; i < entity.RealUnit.Count; i++)
                {
                    var item = entity.RealUnit[i];
                    // A unit whose tag has no registered parser makes the dictionary indexer throw
                    // KeyNotFoundException.
                    var parse = RealUnitParseDic[item.InfoTag];
                    var itemPacket = parse.ConvertForward(item);
                    buffer.AddRange(itemPacket);
                }
            }

            CreateMessageEndless(buffer, bodyBeginIndex);
            return buffer.Escape();
        }

        public BaseForwardProtocol Decompose(byte[] message, ref int offset)
        {
            var entity = new CarRealTimeReport();

            ParsingMessageHeader(entity, message, ref offset);
            var bodyItemIndex = offset;
            entity.DataCollectTime = message.ReadBytes(ref offset, 6);
            entity.RealUnit = new List<BaseRealUnit>();
            // The loop stops once three or fewer bytes remain, so the trailing checksum and end
            // byte are not read as a unit.
            while ((message.Length - offset) > 3)
            {
                var token = message.ReadByte(ref offset);
                var parse = RealUnitParseDic[token];
                // Stepping back one byte lets the unit parser read its own tag again.
                offset--;
                var unit = parse.Decompose(message, ref offset);
                if (unit != null)
                {
                    entity.RealUnit.Add(unit);
                }
            }
            return entity;
        }

        public double Ver { get { return 0.4; } }
        public string Summary { get { return " 车辆实时上报"; } }
    }
}
