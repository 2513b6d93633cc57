/*
 * Builds and parses the heartbeat message, type 6, which has an empty body: ConvertForward emits
 * only the header, checksum and end byte, and Decompose reads only the header. With a two-byte
 * command unit the header is 27 bytes, so the length written before escaping is 29.
 */
using TorsaLin.Forward.Protocols.SH.Entities;
using System.Collections.Generic;
 using System.Threading.Tasks;  using TorsaLin.Utilities.Extension;

namespace TorsaLin.Forward.Protocols.SH.ProtocolParses
{
    public class HeartbeatParse : SHBaseForwardDBConvert, IForwardDBConvert, IForwardTarget
    {
        public HeartbeatParse()
        {
            MessageType = 6;
            TargetDBType = 2;
        }

        public int TargetDBType { get; set; }


        public byte[] ConvertForward(BaseForwardProtocol sourceData)
        {
            var entity = (Heartbeat)sourceData;
            var buffer = new List<byte>(200);
            CreateHeader(buffer, entity);
            var bodyBeginIndex = buffer.Count;
            CreateMessageEndless(buffer, bodyBeginIndex);
            return buffer.Escape();
        }

        public BaseForwardProtocol Decompose(byte[] message, ref int offset)
        {
            var entity = new Heartbeat();
            
            ParsingMessageHeader(entity, message, ref offset);
            var bodyItemIndex = offset;

            return entity;
        }

        public double Ver { get { return 0.4; } }
        public string Summary { get { return " 心跳"; } }
    }
}
