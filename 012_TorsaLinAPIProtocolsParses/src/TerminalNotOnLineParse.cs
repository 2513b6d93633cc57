/*
 * Builds and reads the reply stating that a terminal is not online. Its body is a four-byte
 * terminal code followed by the two-byte MSGSEQ of the message it answers. Create places these
 * between the inherited header and CreateMessageEndless and returns the Escape result; Decompose
 * reads them at the same offsets after ParseMessageHeader.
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
    /// 终端不在线返回
    /// </summary>
    public class TerminalNotOnLineParse : TcpParsing, ITcpParse
    {
        /// <summary>
        /// 表示一个两字节无符号整数类型。
        /// </summary>
        public ushort MSGSEQ { get { return 0xEEEF; } }

        private static string summary = "终端不在线返回";
        /// <summary>
        /// 创建协议
        /// </summary>
        /// <param name="Entity">要创建协议的实体</param>
        /// <returns>报文</returns>
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            TerminalNotOnLine _entity = Entity as TerminalNotOnLine;
            // Null, or any entity that is not a TerminalNotOnLine, yields null.
            if (_entity == null) return null;

            List<byte> _msgContext = new List<byte>(200);                       

            this.CreateMessageHeader(Entity, ref _msgContext);                
            ////报文体分界位置
            int _msgHeaderPos = _msgContext.Count;

            _msgContext.AddRange(BitConverter.GetBytes(_entity.TerminalCode));
            // SrcMSGSEQ must serialize to two bytes, because Decompose reads it with ToUInt16
            // right after the four-byte terminal code.
            _msgContext.AddRange(BitConverter.GetBytes(_entity.SrcMSGSEQ));

            this.CreateMessageEndless(Entity, ref _msgContext, _msgHeaderPos);

            return _msgContext.Escape();                   
        }
        /// <summary>
        /// 解析协议
        /// </summary>
        /// <param name="Message">收到的报文</param>
        /// <returns>解析出的协议实体</returns>
        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            // The body starts wherever ParseMessageHeader leaves _index: four bytes of terminal
            // code, then two bytes of source id.
            BaseTcpProtocolEntity _result = new TerminalNotOnLine();

            int _index = 0;
            this.ParseMessageHeader(Message, ref _index, ref _result);

            ((TerminalNotOnLine)_result).TerminalCode = BitConverter.ToUInt32(Message, _index); _index += 4;
            ((TerminalNotOnLine)_result).SrcMSGSEQ = BitConverter.ToUInt16(Message, _index); _index += 2;

            return _result;
        }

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
