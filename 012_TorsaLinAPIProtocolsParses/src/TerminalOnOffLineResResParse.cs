/*
 * Builds and reads the response to the online/offline notice, using the same body as that notice
 * but for a TerminalOnOffLineRes entity. The body is a two-byte count, up to 8000 four-byte
 * terminal codes and an eight-byte tick timestamp. The class derives from TerminalOnLineParse yet
 * declares its own Create, Decompose, Ver and Summary without new. These still hide the base
 * members, and since ITcpParse is listed again, calls through the interface reach them.
 */
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.API.Protocols.Parses;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Text;

namespace TorsaLin.API.Protocols.Parses
{
    /// <summary>
    /// incom终端上下线通知回应
    /// </summary>
    public class TerminalOnOffLineResResParse : TerminalOnLineParse, ITcpParse
    {
        /// <summary>
        /// 表示一个两字节无符号整数类型。
        /// </summary>
        public new ushort MSGSEQ { get { return 0xEAAD; } }

        private static string summary = "incom终端上下线通知回应";
        /// <summary>
        /// 创建协议
        /// </summary>
        /// <param name="Entity">要创建协议的实体</param>
        /// <returns>报文</returns>
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            // Null, or any entity that is not a TerminalOnOffLineRes, yields null.
            TerminalOnOffLineRes _entity = Entity as TerminalOnOffLineRes;
            if (_entity == null) return null;

            List<byte> _msgContext = new List<byte>(_entity.TerminalCodes.Count*4+100);

            this.CreateMessageHeader(Entity, ref _msgContext);
            //报文体分界位置
            int _msgHeaderPos = _msgContext.Count;

            int _length =_entity.TerminalCodes.Count;
            // Counts above 8000 are sent as 8000, and only the first 8000 codes are written; for
            // 9000 codes the last 1000 are left out.
            byte[] _lengthBytes = BitConverter.GetBytes(Convert.ToUInt16(_length > 8000 ? 8000 : _length));
            _msgContext.AddRange(_lengthBytes);
            int _bodyContextCycles = (_length > 8000 ? 8000 : _length);
            for (int i = 0; i < _bodyContextCycles; i++)
            {
                _lengthBytes = BitConverter.GetBytes(_entity.TerminalCodes[i]);
                _msgContext.AddRange(_lengthBytes);
            }

            // The timestamp follows the codes as the 8-byte Ticks value that Decompose reads with
            // ToInt64.
            _msgContext.AddRange(BitConverter.GetBytes(_entity.DataTime.Ticks));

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
            // Unlike the base overload, this reader does not set MSGSEQ on the result before
            // ParseMessageHeader.
            BaseTcpProtocolEntity _result = new TerminalOnOffLineRes();
            int _index = 0;
            this.ParseMessageHeader(Message, ref _index, ref _result);
            // The count is followed by that many four-byte codes and then 8 timestamp bytes, so a
            // count of 2 puts the timestamp 10 bytes after the count starts.
            ushort _terminalCodesSize = BitConverter.ToUInt16(Message, _index); _index += 2;
            List<uint> _tmp = new List<uint>(_terminalCodesSize);
            for (int i = 0; i < _terminalCodesSize; i++)
            {
                uint _terminalCode = BitConverter.ToUInt32(Message, _index); _index += 4;
                _tmp.Add(_terminalCode);
            }
            ((TerminalOnOffLineRes)_result).TerminalCodes = _tmp;
            ((TerminalOnOffLineRes)_result).DataTime = new DateTime(BitConverter.ToInt64(Message, _index)); _index += 8;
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
