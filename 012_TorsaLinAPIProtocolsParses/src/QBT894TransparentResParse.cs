/*
 * Encodes and decodes message 0XC894, the 894 transparent-data reply, using the 0XB895 body layout
 * with the QBT894TransparentRes entity: TerminalFlag, a 4-byte signed length, then the Context
 * bytes. Create fills in MSGSEQ, writes the header, body and trailer, and escapes the result,
 * while Decompose reverses these steps.
 */
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Text;

namespace TorsaLin.API.Protocols.Parses
{
    public class QBT894TransparentResParse : TcpParsing, ITcpParse
    {
        public ushort MSGSEQ
        {
            get
            {
                return 0XC894;
            }
        }
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            QBT894TransparentRes fe = Entity as QBT894TransparentRes;
            // Set before the type check, so an entity of the wrong type is still stamped with
            // 0XC894 before null is returned.
            Entity.MSGSEQ = MSGSEQ;
            if (fe == null) return null;
            List<byte> lb = new List<byte>(200);
            CreateMessageHeader(Entity, ref lb);

            int idx = lb.Count;

            lb.AddRange(BitConverter.GetBytes(fe.TerminalFlag));
            byte[] data = BitConverter.GetBytes(Convert.ToInt32(fe.Context.Length));
            lb.AddRange(data);
            lb.AddRange(fe.Context);
            CreateMessageEndless(Entity, ref lb, idx);
            return lb.Escape();
        }
        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity baseResult = new QBT894TransparentRes();
            int idx = 0;
            ParseMessageHeader(Message, ref idx, ref baseResult);
            (baseResult as QBT894TransparentRes).TerminalFlag = (long)ParseReadHelper.ReadUlong(Message, ref idx);
            Int32 len = ParseReadHelper.ReadInt32(Message, ref idx);
            // Both bounds are checked because the length is signed: a prefix of -1 throws here
            // rather than reaching new byte[len].
            if (len < 0 || len > Message.Length - idx)
                throw new ArgumentOutOfRangeException("Message");
            byte[] data = new byte[len];
            Buffer.BlockCopy(Message, idx, data, 0, len);
            (baseResult as QBT894TransparentRes).Context = data;
            idx += len;
            return baseResult;
        }
        private static string summary = "894数据数据透传应答";
        public int Ver
        {
            // Fixed version number reported by this parser.
            get { return 20151021; }
        }
        public string Summary
        {
            get { return summary; }
        }
    }
}
