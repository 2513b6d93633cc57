/*
 * Encodes and decodes the response to a terminal control command. The body is a 4-byte terminal
 * code, a one-byte item count, and then for each item a 2-byte data item id and a one-byte result.
 * Both directions use the header handling in the TcpParsing base. Create hands each item to Parse
 * and Decompose hands each item to Resolve, so those two methods must agree on the per-item
 * layout.
 */
namespace TorsaLin.API.Protocols.Parses
{
    using TorsaLin.API.Protocols.Entitys;
    using TorsaLin.API.Protocols.Entitys.Controls;
    using TorsaLin.Utilities.Extension;
    using TorsaLin.Utilities.Protocol;
    using System;
    using System.Collections.Generic;

    public class TerminalCortrolResParse : TcpParsing, ITcpParse
    {
        protected static string summary = "终端控制协议回应";

        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            TerminalControlRes res = Entity as TerminalControlRes;
            if (res == null)
            {
                return null;
            }
            List<byte> SndBuffer = new List<byte>(200);
            base.CreateMessageHeader(Entity, ref SndBuffer);
            // This is the header length, handed to CreateMessageEndless once the body is in place.
            int count = SndBuffer.Count;
            byte[] collection = BitConverter.GetBytes(res.TerminalCode);
            SndBuffer.AddRange(collection);
            if (res.ProtocolUnitEntities != null)
            {
                // The count goes out as a single byte, so a list of 256 or more items writes only
                // the low 8 bits of its size, while every item is still appended.
                SndBuffer.Add((byte) res.ProtocolUnitEntities.Count);
                foreach (ProtocolUnitEntity entity in res.ProtocolUnitEntities)
                {
                    this.Parse(SndBuffer, entity);
                }
            }
            else
            {
                // A null list is sent as zero items, and Decompose turns that back into an empty
                // list rather than null.
                SndBuffer.Add(0);
            }
            base.CreateMessageEndless(Entity, ref SndBuffer, count);
            return SndBuffer.Escape();
        }

        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity Entity = null;
            // MSGSEQ is preset to 0xe705 before the header is parsed into this entity.
            Entity = new TerminalControlRes {
                MSGSEQ = 0xe705
            };
            int Index = 0;
            base.ParseMessageHeader(Message, ref Index, ref Entity);
            ((TerminalControlRes) Entity).TerminalCode = BitConverter.ToUInt32(Message, Index);
            Index += 4;
            byte num2 = Message[Index];
            Index++;
            Entity.ProtocolUnitEntities = new List<ProtocolUnitEntity>();
            // Each iteration consumes three bytes: the 2-byte id here and the result byte in
            // Resolve. A count of 2 reads six bytes after the count byte.
            for (int i = 0; i < num2; i++)
            {
                ushort dATA_ITEM = BitConverter.ToUInt16(Message, Index);
                Index += 2;
                this.Resolve(Message, ref Index, dATA_ITEM, (TerminalControlRes) Entity);
            }
            return Entity;
        }

        /// <summary>
        /// Writes one item as its 2-byte DATA_ITEM followed by the single IsSuccess byte. The item
        /// has to be a ControlItemRes for IsSuccess to be available.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, ProtocolUnitEntity obj)
        {
            ControlItemRes res = obj as ControlItemRes;
            byte[] collection = BitConverter.GetBytes(obj.DATA_ITEM);
            Snd_Buffer.AddRange(collection);
            Snd_Buffer.Add(res.IsSuccess);
        }

        /// <summary>
        /// Reads the result byte that follows an id the caller has already consumed, and advances
        /// index by one. It then adds a ControlItemRes holding the id and result to the entity's
        /// list.
        /// </summary>
        public void Resolve(byte[] Message, ref int index, ushort DATA_ITEM, TerminalControlRes entity)
        {
            ProtocolUnitEntity item = null;
            byte num = ParseReadHelper.ReadByte(Message, ref index);
            item = new ControlItemRes {
                DATA_ITEM = DATA_ITEM,
                IsSuccess = num
            };
            if (item != null)
            {
                entity.ProtocolUnitEntities.Add(item);
            }
        }

        public ushort MSGSEQ
        {
            get
            {
                return 0xe705;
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
                return 1;
            }
        }
    }
}
