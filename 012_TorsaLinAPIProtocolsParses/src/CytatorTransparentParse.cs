/*
 * Encodes and decodes message 0XB895. After the shared header, the body holds the TerminalFlag
 * bytes, then a 4-byte signed length, then that many raw Context bytes. Create builds the header,
 * body and trailer in a list and escapes it, while Decompose reads the header and then the body in
 * the same order.
 */
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Text;

namespace TorsaLin.API.Protocols.Parses
{
    public class CytatorTransparentParse : TcpParsing, ITcpParse
    {
        public ushort MSGSEQ
        {
            get
            {
                return 0XB895;
            }
        }
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            CytatorTransparentEntity fe = Entity as CytatorTransparentEntity;
            // MSGSEQ is stamped on the entity before the type check, so even an entity of the
            // wrong type gets 0XB895 before null is returned.
            Entity.MSGSEQ = MSGSEQ;
            if (fe == null) return null;
            List<byte> lb = new List<byte>(200);
            CreateMessageHeader(Entity, ref lb);
            // Offset where the body begins, handed to CreateMessageEndless together with the list.
            int idx = lb.Count;
            lb.AddRange(BitConverter.GetBytes(fe.TerminalFlag));
            // The length prefix comes from BitConverter, so its byte order follows the machine; a
            // 10-byte Context adds 4 length bytes and then 10 data bytes.
            byte[] data = BitConverter.GetBytes(Convert.ToInt32(fe.Context.Length));
            lb.AddRange(data);
            lb.AddRange(fe.Context);
            CreateMessageEndless(Entity, ref lb, idx);
            return lb.Escape();
        }
        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity baseResult = new CytatorTransparentEntity();
            int idx = 0;
            ParseMessageHeader(Message, ref idx, ref baseResult);
            (baseResult as CytatorTransparentEntity).TerminalFlag = (long)ParseReadHelper.ReadUlong(Message, ref idx);
            Int32 len = ParseReadHelper.ReadInt32(Message, ref idx);
            // Rejects negative lengths and lengths past the end: with a 30-byte message and idx at
            // 20, a len of 12 exceeds the 10 bytes left and throws.
            if (len < 0 || len > Message.Length - idx)
                throw new ArgumentOutOfRangeException("Message");
            byte[] data = new byte[len];
            Buffer.BlockCopy(Message, idx, data, 0, len);
            (baseResult as CytatorTransparentEntity).Context = data;
            idx += len;
            return baseResult;
        }
        private static string summary = "示例厂商数据数据透传";
        public int Ver
        {
            get { return 20150808; }
        }
        public string Summary
        {
            get { return summary; }
        }
    }
}
