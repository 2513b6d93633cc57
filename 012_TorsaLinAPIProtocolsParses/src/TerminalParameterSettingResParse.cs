/*
 * Encodes and decodes the reply to a terminal parameter setting. The body is a 4-byte terminal
 * code, a one-byte success flag, a one-byte count, and then the 2-byte data item ids with no item
 * values. Both directions build on the header routines of the TcpParsing base and walk the fields
 * in the same order.
 */
namespace TorsaLin.API.Protocols.Parses
{
    using TorsaLin.API.Protocols.Entitys;
    using TorsaLin.Utilities.Extension;
    using TorsaLin.Utilities.Protocol;
    using System;
    using System.Collections.Generic;

    public class TerminalParameterSettingResParse : TcpParsing, ITcpParse
    {
        private static string summary = "终端参数查询";

        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            TerminalParameterSettingRes res = Entity as TerminalParameterSettingRes;
            if (res == null)
            {
                return null;
            }
            List<byte> SndBuffer = new List<byte>(200);
            base.CreateMessageHeader(Entity, ref SndBuffer);
            // This is the header length, passed to CreateMessageEndless after the body.
            int count = SndBuffer.Count;
            // TerminalCode is reached through the TerminalParameterQuery type of the reply.
            byte[] collection = BitConverter.GetBytes(((TerminalParameterQuery) res).TerminalCode);
            SndBuffer.AddRange(collection);
            // BitConverter.GetBytes on a bool yields a single byte: 1 for true and 0 for false.
            collection = BitConverter.GetBytes(res.IsSuccess);
            SndBuffer.AddRange(collection);
            if (res.ProtocolUnitEntities != null)
            {
                // The count is cast to byte, so 256 or more items write only the low 8 bits of the
                // size while every id is still appended.
                SndBuffer.Add((byte) res.ProtocolUnitEntities.Count);
                foreach (ProtocolUnitEntity entity in res.ProtocolUnitEntities)
                {
                    // Only each item's id is sent; any other data the item holds is not encoded.
                    collection = BitConverter.GetBytes(entity.DATA_ITEM);
                    SndBuffer.AddRange(collection);
                }
            }
            else
            {
                SndBuffer.Add(0);
            }
            base.CreateMessageEndless(Entity, ref SndBuffer, count);
            return SndBuffer.Escape();
        }

        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity Entity = new TerminalParameterSettingRes();
            int Index = 0;
            base.ParseMessageHeader(Message, ref Index, ref Entity);
            ((TerminalParameterQuery) Entity).TerminalCode = BitConverter.ToUInt32(Message, Index);
            Index += 4;
            ((TerminalParameterSettingRes) Entity).IsSuccess = BitConverter.ToBoolean(Message, Index);
            Index++;
            byte num2 = Message[Index];
            Index++;
            Entity.ProtocolUnitEntities = new List<ProtocolUnitEntity>();
            // Each item takes two bytes. A count of 3 reads six bytes and yields three bare
            // ProtocolUnitEntity objects that carry only DATA_ITEM.
            for (int i = 0; i < num2; i++)
            {
                ushort num3 = BitConverter.ToUInt16(Message, Index);
                Index += 2;
                Entity.ProtocolUnitEntities.Add(new ProtocolUnitEntity { DATA_ITEM = num3 });
            }
            return Entity;
        }

        public ushort MSGSEQ
        {
            get
            {
                return 0x704;
            }
        }

        public string Summary
        {
            get
            {
                return summary;
            }
        }

        public int Ver
        {
            get
            {
                return 0;
            }
        }
    }
}
