/*
 * Encodes and decodes the ignition and shutdown time unit with info tag 0x01: a tag byte followed
 * by the StartTime bytes.
 */
using System.Collections.Generic;
using System.Linq;
using TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport;
using TorsaLin.Utilities.Extension;

namespace TorsaLin.Forward.Protocols.SH.ProtocolParses.CarRealTimeDataReport
{
    public class DianHuoAndXiHuoTimeParse : IParseRealUnit
    {
        public DianHuoAndXiHuoTimeParse()
        {
            InfoTag = 0x01;
            Summary = "点火与熄火时间";
        }

        public byte[] ConvertForward(TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport.BaseRealUnit sourceData)
        {
            var entity = (DianHuoAndXiHuoTime) sourceData;
            var list = new List<byte>(50);
            list.Add(entity.InfoTag);
            // StartTime is appended in full, whatever its length, while Decompose always requests
            // 6 bytes. A StartTime of any other length therefore will not read back with the same
            // size.
            list.AddRange((IEnumerable<byte>) entity.StartTime);
            return list.ToArray();
        }

        public BaseRealUnit Decompose(byte[] message, ref int offset)
        {
            // The tag is read and stored without being compared to 0x01. StartTime is read from
            // the shared ref offset right after it.
            return new DianHuoAndXiHuoTime
            {
                InfoTag =message.ReadByte(ref offset),
                StartTime = message.ReadBytes(ref offset,6)
            };
        }

        /// <summary>
        /// 信息ID
        /// </summary>
        public byte InfoTag { get; internal set; }
        public string Summary { get; internal set; }
    }
}
