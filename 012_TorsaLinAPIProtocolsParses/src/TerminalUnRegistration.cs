/*
 * Encodes and decodes terminal deregistration with the same layout as registration: a 2-byte
 * count, capped at 8000, followed by 4-byte terminal codes. It reuses TerminalRegistrationEntity,
 * so the 0x805 set on the entity is the only thing that sets this message apart in the code.
 */
namespace TorsaLin.API.Protocols.Parses
{
    using TorsaLin.API.Protocols.Entitys;
    using TorsaLin.Utilities.Extension;
    using TorsaLin.Utilities.Protocol;
    using System;
    using System.Collections.Generic;

    public class TerminalUnRegistration : TcpParsing, ITcpParse
    {
        private static string summary = "终端注销";

        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            int num;
            byte[] collection;
            TerminalRegistrationEntity entity = Entity as TerminalRegistrationEntity;
            if (entity == null)
            {
                return null;
            }
            // Overwrites the caller's MSGSEQ with 0x805 before the header is built, so the passed
            // entity carries 0x805 whatever it was created with.
            entity.MSGSEQ = 0x805;
            List<byte> SndBuffer = new List<byte>((entity.Terminal.Count * 4) + 100);
            base.CreateMessageHeader(Entity, ref SndBuffer);
            int count = SndBuffer.Count;
            int num3 = entity.Terminal.Count;
            // Same cap as registration: 8001 terminals write a count of 8000 and drop the last
            // code.
            num = (num3 > 0x1f40) ? 0x1f40 : num3;
            collection = BitConverter.GetBytes(Convert.ToUInt16(num));
            SndBuffer.AddRange(collection);
            for (int i = 0; i < num; i++)
            {
                collection = BitConverter.GetBytes(entity.Terminal[i]);
                SndBuffer.AddRange(collection);
            }
            base.CreateMessageEndless(Entity, ref SndBuffer, count);
            return SndBuffer.Escape();
        }

        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            int num2;
            // MSGSEQ is preset to 0x805 before the header is parsed into the entity.
            BaseTcpProtocolEntity Entity = new TerminalRegistrationEntity { MSGSEQ = 0x805 };
            int Index = 0;
            base.ParseMessageHeader(Message, ref Index, ref Entity);
            ushort num = BitConverter.ToUInt16(Message, Index);
            Index += 2;
            List<uint> list = new List<uint>(num);
            // Each code is four bytes, so a count of 5 reads 20 bytes after the count field. A
            // count beyond the remaining bytes makes BitConverter throw.
            for (int i = 0; i < num; i++)
            {
                num2 = BitConverter.ToInt32(Message, Index);
                Index += 4;
                list.Add((uint) num2);
            }
            ((TerminalRegistrationEntity) Entity).Terminal = list;
            return Entity;
        }

        public ushort MSGSEQ
        {
            get
            {
                return 0x805;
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
