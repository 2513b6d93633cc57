/*
 * Builds and parses the terminal data exchange message: a terminal code followed by a sequence of
 * data units. Each unit is written as its item code and then a payload chosen by that code. Create
 * writes the header, the body and CreateMessageEndless in that order and escapes the result.
 * Decompose recovers only the terminal code after the header and leaves the unit list as the new
 * entity holds it. CreateDateTime and CreateVoltage produce the packed decimal payloads for items
 * 1 and 2.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities.Extension;
using TorsaLin.API.Protocols.Entitys;

namespace TorsaLin.API.Protocols.Parses
{
    public class DataExchange : TcpParsing, ITcpParse
    {
        static string summary = "终端数据交换";

        #region ITcpParse 成员

        public ushort MSGSEQ
        {
            get { return 0x0803; }
        }

        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            // Any other entity type gives null.
            DataExchangeEntity e = Entity as DataExchangeEntity;
            if (e == null)
                return null;
            List<byte> list = new List<byte>(1024);
            CreateMessageHeader(e, ref list);

            //消息体起始长度位置
            int start = list.Count;

            //消息体
            byte[] user_bytes = BitConverter.GetBytes(e.TerminalCode);
            list.AddRange(user_bytes);

            // Units are written in list order, and ProtocolUnitEntities must not be null for the
            // loop. The item code bytes come from BitConverter, so their width follows the type of
            // DATA_ITEM.
            foreach (var unit in e.ProtocolUnitEntities)
            {
                user_bytes = BitConverter.GetBytes(unit.DATA_ITEM);
                list.AddRange(user_bytes);
                switch (unit.DATA_ITEM)
                {
                    // Item 1 writes seven packed decimal time bytes, and item 2 writes four
                    // voltage bytes.
                    case 0x0001:
                        IEnumerable<byte> bb = CreateDateTime(unit);
                        list.AddRange(bb);
                        break;
                    case 0x0002:
                        IEnumerable<byte> cc = CreateVoltage(unit);
                        list.AddRange(cc);
                        break;
                    // Items 3 and 4 write the unit's Data as it is. When the unit is not the
                    // expected class, they write 5 or 21 zero bytes instead, so the payload keeps
                    // its size.
                    case 0x0003:
                        DeviceStatusUnitEntity d= unit as DeviceStatusUnitEntity;
                        if (d == null)
                        {
                            list.AddRange(new byte[5]);
                            break;
                        }
                        list.AddRange(d.Data);
                        break;
                    case 0x0004:
                        PositioningUnitEntity g = unit as PositioningUnitEntity;
                        if (g == null)
                        {
                            list.AddRange(new byte[21]);
                            break;
                        }
                        list.AddRange(g.Data);
                        break;
                    // Item 5 writes SourceData with no length of its own, and writes nothing when
                    // the unit is another class. An unknown item code is written with no payload.
                    case 0x0005:
                        DynamicDataUnitEntity gg = unit as DynamicDataUnitEntity;
                        if (gg == null)
                        {
                            break;
                        }
                       list.AddRange(gg.SourceData);
                        break;
                    default:
                        break;
                }
            }

            CreateMessageEndless(e, ref list, start);
            return ByteEx.Escape(list);
        }

        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity entity = new DataExchangeEntity();
            int arrIndex = 0;
            ParseMessageHeader(Message, ref arrIndex, ref entity);
            // Needs four bytes after the header; otherwise TerminalCode keeps its default.
            if (arrIndex >= 0 && arrIndex + 4 <= Message.Length)
                (entity as DataExchangeEntity).TerminalCode = BitConverter.ToUInt32(Message, arrIndex);

            return entity;
        }

        /// <summary>
        /// 生成7个字节的数据
        /// </summary>
        /// <param name="entity">时间</param>
        /// <returns></returns>
        private IEnumerable<byte> CreateDateTime(ProtocolUnitEntity entity)
        {
            // Each field is split into tens and units digits packed into one byte. For example,
            // year 23 gives 0x23, hour 14 gives 0x14, and 450 ms becomes tenths 4, written 0x04.
            byte[] list = new byte[7];
            DataTravelTimUnitEntity s = entity as DataTravelTimUnitEntity;
            // A unit of another class gives seven zero bytes.
            if (s == null)
                return new byte[7];
            // Only the last two digits of the year are kept.
            int year = s.TravelTime.Year % 100;
            int month = s.TravelTime.Month;
            int day = s.TravelTime.Day;
            int hour = s.TravelTime.Hour;
            int minute = s.TravelTime.Minute;
            int second = s.TravelTime.Second;
            int mill = s.TravelTime.Millisecond / 100;

            list[0] = Convert.ToByte((year / 10 << 4) + year % 10);
            list[1] = Convert.ToByte((month / 10 << 4) + month % 10);
            list[2] = Convert.ToByte((day / 10 << 4) + day % 10);
            list[3] = Convert.ToByte((hour / 10 << 4) + hour % 10);
            list[4] = Convert.ToByte((minute / 10 << 4) + minute % 10);
            list[5] = Convert.ToByte((second / 10 << 4) + second % 10);
            list[6] = Convert.ToByte((mill / 10 << 4) + mill % 10);

            return list;
        }

        private IEnumerable<byte> CreateVoltage(ProtocolUnitEntity entity)
        {
            // Four bytes, two per voltage; a unit of another class leaves all four at zero.
            byte[] list = new byte[4];

            SupplyVoltageUnitEntity s = entity as SupplyVoltageUnitEntity;
            if (s == null)
                return list;
            // Scales by 100 and truncates, then splits into whole volts and hundredths, each
            // packed as two decimal digits. For example, 12.5 gives 1250, written 0x12 0x50. Each
            // part has room for 0–99.
            int i1 = (int)(s.Voltage1 * 100);
            int i2 = (int)(s.Voltage2 * 100);

            int a = i1 / 100;
            int b = i1 % 100;

            list[0] = BitConverter.GetBytes((a / 10 << 4) + a % 10)[0];
            list[1] = BitConverter.GetBytes((b / 10 << 4) + b % 10)[0];

            a = i2 / 100;
            b = i2 % 100;

            list[2] = BitConverter.GetBytes((a / 10 << 4) + a % 10)[0];
            list[3] = BitConverter.GetBytes((b / 10 << 4) + b % 10)[0];


            return list;
        }

        public int Ver
        {
            get { return 0; }
        }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return summary; }
        }

        #endregion
    }
}
