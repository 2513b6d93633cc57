/*
 * Packs an opaque byte payload, tagged with a 32-bit token, into a message and unpacks it again
 * without interpreting the payload. The body is the token, a four-byte signed length and the raw
 * payload bytes, placed between the inherited header and what CreateMessageEndless appends. Before
 * copying, Decompose checks the declared length against the bytes that remain, so a length that
 * runs past the end of the message raises an ArgumentException instead of reading out of range.
 */
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Text;
using TorsaLin.Utilities.Extension;

namespace TorsaLin.API.Protocols.Parses
{
    /// <summary>
    /// 通信网关与数据同步中心的数据透传
    /// </summary>
    public class SyncStatusTransparent : TcpParsing, ITcpParse
    {
        /// <summary>
        /// 表示一个两字节无符号整数类型。
        /// </summary>
        public ushort MSGSEQ { get { return 0xEEEE; } }
        private static string summary = "数据同步数据透传";

        /// <summary>
        /// 创建协议
        /// </summary>
        /// <param name="Entity">要创建协议的实体</param>
        /// <returns>报文</returns>
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            SyncPassthroughEntity _entity = Entity as SyncPassthroughEntity;
            // The entity's MSGSEQ is set to this parser's value before the type check and before
            // the header is written.
            Entity.MSGSEQ = MSGSEQ;
            if (_entity == null) return null;

            List<byte> _msgContext = new List<byte>(200);


            this.CreateMessageHeader(Entity, ref _msgContext);
            int _msgHeaderPos = _msgContext.Count;

            #region 报文体部分

            _msgContext.AddRange(BitConverter.GetBytes(_entity.ToKen));

            // The payload length is written as a four-byte Int32 ahead of the bytes; Decompose
            // copies exactly that many bytes back.
            byte[] _contexLength = BitConverter.GetBytes(Convert.ToInt32(_entity.Context.Length));
            _msgContext.AddRange(_contexLength);
            _msgContext.AddRange(_entity.Context);

            this.CreateMessageEndless(Entity, ref _msgContext, _msgHeaderPos);
            #endregion

            return _msgContext.Escape();
        }
        /// <summary>
        /// 解析协议
        /// </summary>
        /// <param name="Message">收到的报文</param>
        /// <returns>解析出的协议实体</returns>
        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity _result = new SyncPassthroughEntity();

            int _index = 0;
            this.ParseMessageHeader(Message, ref _index, ref _result);
            //ToKen
            ((SyncPassthroughEntity)_result).ToKen = BitConverter.ToUInt32(Message, _index); _index += 4;
            //透传内容长度
            int _contextLength = BitConverter.ToInt32(Message, _index); _index += 4;
            // Example: in a 40-byte message, _index is 30 after the length field, which leaves 10
            // bytes. A declared length of 12 or of -1 throws, while 10 copies the rest of the
            // message.
            if (_contextLength < 0 || _contextLength > Message.Length - _index)
            {
                throw new ArgumentException("透传内容长度超出报文范围", "Message");
            }
            byte[] _contextTmp = new byte[_contextLength];
            System.Buffer.BlockCopy(Message, _index, _contextTmp, 0, _contextLength);
            ((SyncPassthroughEntity)_result).Context = _contextTmp;
            _index += _contextLength;
            return _result;
        }

        public int Ver
        {
            get { return 20150408; }
        }

        public string Summary
        {
            get { return summary; }
        }
    }
}
