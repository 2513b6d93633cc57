/*
 * Serializes and parses a pass-through message whose body is an 8-byte terminal flag, then a
 * 4-byte length, then an opaque payload of that length. Create builds the header through the
 * TcpParsing base, appends the body, and lets CreateMessageEndless complete the frame before
 * escaping it. Decompose reads the header and then walks the same fields in order, using one
 * running index.
 */
namespace TorsaLin.API.Protocols.Parses
{
    using TorsaLin.API.Protocols.Entitys;
    using TorsaLin.Utilities.Extension;
    using TorsaLin.Utilities.Protocol;
    using System;
    using System.Collections.Generic;

    public class QBT894TransparentParse : TcpParsing, ITcpParse
    {
        private static string summary = "894数据数据透传";

        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            QBT894Transparent transparent = Entity as QBT894Transparent;
            // MSGSEQ is stamped on any non-null entity before the type check, so an entity that is
            // then rejected still has its sequence changed.
            Entity.MSGSEQ = this.MSGSEQ;
            if (transparent == null)
            {
                return null;
            }
            List<byte> SndBuffer = new List<byte>(200);
            base.CreateMessageHeader(Entity, ref SndBuffer);
            // This is the header length, captured before the body is appended and passed to
            // CreateMessageEndless.
            int count = SndBuffer.Count;
            SndBuffer.AddRange(BitConverter.GetBytes(transparent.TerminalFlag));
            // The length prefix is a 4-byte int that matches the ReadInt32 in Decompose. For
            // example, a 300-byte Context writes 300 and then the 300 bytes.
            byte[] bytes = BitConverter.GetBytes(Convert.ToInt32((int) transparent.Context.Length));
            SndBuffer.AddRange(bytes);
            SndBuffer.AddRange(transparent.Context);
            base.CreateMessageEndless(Entity, ref SndBuffer, count);
            return SndBuffer.Escape();
        }

        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity Entity = new QBT894Transparent();
            int Index = 0;
            base.ParseMessageHeader(Message, ref Index, ref Entity);
            ((QBT894Transparent) Entity).TerminalFlag = (long) ParseReadHelper.ReadUlong(Message, ref Index);
            int length = ParseReadHelper.ReadInt32(Message, ref Index);
            // Rejects a negative length, or one larger than the bytes left after the prefix, so
            // BlockCopy stays inside the message. For example, with 20 bytes remaining, a length
            // of 25 throws.
            if ((length < 0) || (length > (Message.Length - Index)))
            {
                throw new ArgumentOutOfRangeException("Message");
            }
            byte[] dst = new byte[length];
            Buffer.BlockCopy(Message, Index, dst, 0, length);
            ((QBT894Transparent) Entity).Context = dst;
            Index += length;
            return Entity;
        }

        public ushort MSGSEQ
        {
            get
            {
                return 0xb894;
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
                return 0x13378ec;
            }
        }
    }
}
