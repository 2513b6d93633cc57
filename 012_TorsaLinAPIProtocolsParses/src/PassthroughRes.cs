/*
 * Encodes and decodes message 0x0708, the terminal passthrough response. It uses PassthroughEntity
 * with the same body layout as code 0x0707: TerminalCode, a 2-byte unsigned length, then the
 * Context bytes. Create leaves MSGSEQ on the entity as the caller set it, and Decompose reads the
 * header and body back in order.
 */
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Text;

namespace TorsaLin.API.Protocols.Parses
{
    /// <summary>
    /// 终端透传数据响应
    /// </summary>
    public class PassthroughRes : TcpParsing, ITcpParse
    {
        public ushort MSGSEQ
        {
            get
            {
                return 0x0708;
            }
        }
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            PassthroughEntity fe = Entity as PassthroughEntity;
            // Returns null rather than throwing when Entity is not a PassthroughEntity.
            if (fe == null) return null;
            List<byte> lb = new List<byte>(200);
            CreateMessageHeader(Entity, ref lb);

            // Offset where the body begins, passed to CreateMessageEndless.
            int idx = lb.Count;


            lb.AddRange(BitConverter.GetBytes(fe.TerminalCode));
            // A 300-byte Context yields prefix bytes 0x2C 0x01 on a little-endian machine; a
            // Context over 65535 bytes makes Convert.ToUInt16 throw OverflowException.
            byte[] data = BitConverter.GetBytes(Convert.ToUInt16(fe.Context.Length));
            lb.AddRange(data);
            lb.AddRange(fe.Context);
            CreateMessageEndless(Entity, ref lb, idx);
            return lb.Escape();
        }
        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity baseResult = new PassthroughEntity();
            int idx = 0;
            ParseMessageHeader(Message, ref idx, ref baseResult);
            (baseResult as PassthroughEntity).TerminalCode = BitConverter.ToUInt32(Message, idx);
            idx += 4;
            UInt16 len = BitConverter.ToUInt16(Message, idx);
            idx += 2;
            // Guards the copy so that a short or truncated message throws
            // ArgumentOutOfRangeException instead of reading past the array.
            if (len > Message.Length - idx)
                throw new ArgumentOutOfRangeException("Message");
            byte[] data = new byte[len];
            Array.Copy(Message, idx, data, 0, len);
            (baseResult as PassthroughEntity).Context = data;
            idx += len;
            return baseResult;
        }
        private static string summary = "终端透传数据响应";
        public int Ver
        {
            get { return 0; }
        }
        public string Summary
        {
            get { return summary; }
        }
    }
}
