/*
 * Encodes and decodes the vehicle status unit with info tag 0x05 as six single bytes: the tag
 * followed by five status fields. Both methods use the same order, so a field must be added or
 * moved in both places together.
 */
using System.Collections.Generic;
using TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport;
using TorsaLin.Utilities.Extension;

namespace TorsaLin.Forward.Protocols.SH.ProtocolParses.CarRealTimeDataReport
{
    public class CarStatusParse : IParseRealUnit
    {
        public CarStatusParse()
        {
            InfoTag = 0x05;
            Summary = "车辆状态";
        }

        /// <summary>
        /// The cast throws InvalidCastException for any other unit type. The tag written comes from
        /// the entity, not from this parser's InfoTag.
        /// </summary>
        public byte[] ConvertForward(TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport.BaseRealUnit entity)
        {
            var realEntity = (CarStatus) entity;
            // 50 is only the list's starting capacity; the returned array holds exactly six bytes.
            return new List<byte>(50)
            {
                realEntity.InfoTag,
                realEntity.JiaSuTaBanXingCheng,
                realEntity.ZhiDongTaBanStatus,
                realEntity.DongLiXiTongJiuXu,
                realEntity.JingJiXiaDianRequest,
                realEntity.CarCurrentStatus
            }.ToArray();
        }

        /// <summary>
        /// The first byte is stored as InfoTag without being checked against 0x05. Each read goes
        /// through the shared ref offset, so this unit's bytes must start exactly at offset.
        /// </summary>
        public BaseRealUnit Decompose(byte[] message, ref int offset)
        {
            return new CarStatus
            {
                InfoTag = message.ReadByte(ref offset),
                JiaSuTaBanXingCheng = message.ReadByte(ref offset),
                ZhiDongTaBanStatus = message.ReadByte(ref offset),
                DongLiXiTongJiuXu = message.ReadByte(ref offset),
                JingJiXiaDianRequest = message.ReadByte(ref offset),
                CarCurrentStatus = message.ReadByte(ref offset)
            };
        }

        /// <summary>
        /// 信息ID
        /// </summary>
        public byte InfoTag { get; internal set; }
        public string Summary { get; internal set; }
    }
}
