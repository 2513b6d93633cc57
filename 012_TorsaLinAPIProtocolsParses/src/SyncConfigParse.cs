/*
 * Converts a data-sync configuration entity to a byte message and back. Create writes the
 * inherited header and then a body with these fields: a length-prefixed UTF-8 tag name, the port,
 * a fixed 15-byte IP, a one-byte sync point type and a length-prefixed UTF-8 remark. It then
 * passes the body start offset to CreateMessageEndless and returns the Escape result of the list.
 * Decompose reads the header through ParseMessageHeader and then the same fields in the same
 * order, so any change to field order or size must be made in both methods.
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
    /// 数据同步配置
    /// </summary>
    public class SyncConfigParse : TcpParsing, ITcpParse
    {
        /// <summary>
        /// 表示一个两字节无符号整数类型。
        /// </summary>
        public ushort MSGSEQ { get { return 0xa000; } }
        /// <summary>
        /// Text returned by the Summary property, shared by all instances.
        /// </summary>
        private static string summary = "数据同步配置项";
        /// <summary>
        /// 创建协议
        /// </summary>
        /// <param name="Entity">要创建协议的实体</param>
        /// <returns>报文</returns>
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            // Null, or any entity that is not a SyncConfigEntity, yields null instead of a
            // message.
            SyncConfigEntity _syncConfigEntity = Entity as SyncConfigEntity;
            if (_syncConfigEntity == null) return null;
            List<byte> _msgContext = new List<byte>(200);


            this.CreateMessageHeader(Entity, ref _msgContext);

            // Offset where the body begins, recorded after the header and before any body byte,
            // and passed to CreateMessageEndless at the end.
            int _msgHeaderPos = _msgContext.Count;

            byte _tagNameLength = 0;
            if (string.IsNullOrEmpty(_syncConfigEntity.TagName))
            {
                _msgContext.Add(_tagNameLength);
            }
            else
            {
                // The tag name is one length byte followed by its UTF-8 bytes; a null or empty
                // name writes only a zero length byte, which Decompose reads back as an empty
                // string.
                byte[] _bytesTmp = Encoding.UTF8.GetBytes(_syncConfigEntity.TagName);
                _tagNameLength = (byte)_bytesTmp.Length;
                _msgContext.Add(_tagNameLength);
                _msgContext.AddRange(_bytesTmp);
            }
            //端口
            _msgContext.AddRange(BitConverter.GetBytes(_syncConfigEntity.Port));
            //IP
            byte[] _ipBytes = new byte[15];
            if (!string.IsNullOrEmpty(_syncConfigEntity.IP))
            {
                byte[] _bytesTmp = Encoding.UTF8.GetBytes(_syncConfigEntity.IP);
                System.Buffer.BlockCopy(_bytesTmp, 0, _ipBytes, 0, _bytesTmp.Length >= 15 ? 15 : _bytesTmp.Length);
            }
            _msgContext.AddRange(_ipBytes);
            // Added as a single byte, matching the one byte Decompose reads.
            _msgContext.Add(_syncConfigEntity.SyncPointType);


            byte _remarkLength = 0;
            if (string.IsNullOrEmpty(_syncConfigEntity.Remark))
            {
                _msgContext.Add(_remarkLength);
            }
            else
            {
                byte[] _bytesTmp = Encoding.UTF8.GetBytes(_syncConfigEntity.Remark);
                // The remark is capped at 255 bytes so its length fits one byte, and the loop
                // below steps back over UTF-8 continuation bytes (top bits 10) so the cut never
                // splits a character. For "a" plus 100 three-byte Chinese characters (301 bytes),
                // indexes 255 and 254 are continuation bytes, so the count drops to 253 and keeps
                // "a" plus 84 characters.
                int _remarkCount = _bytesTmp.Length > 255 ? 255 : _bytesTmp.Length;
                while (_remarkCount > 0 && _remarkCount < _bytesTmp.Length && (_bytesTmp[_remarkCount] & 0xC0) == 0x80) _remarkCount--;
                if (_remarkCount < _bytesTmp.Length) Array.Resize(ref _bytesTmp, _remarkCount);
                _remarkLength = (byte)_bytesTmp.Length;
                _msgContext.Add(_remarkLength);
                _msgContext.AddRange(_bytesTmp);
            }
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
            BaseTcpProtocolEntity _result = new SyncConfigEntity();

            int _index = 0;
            // ParseMessageHeader fills the header part of _result and leaves _index at the first
            // body byte, where the tag length is read.
            this.ParseMessageHeader(Message, ref _index, ref _result);
            //服务标签 
            byte _servicTagLength = Message[_index]; _index++;
            ((SyncConfigEntity)_result).TagName = Encoding.UTF8.GetString(Message, _index, _servicTagLength);
            _index += _servicTagLength;
            //端口
            ((SyncConfigEntity)_result).Port = BitConverter.ToUInt16(Message, _index); _index += 2;
            //IP
            ((SyncConfigEntity)_result).IP = Encoding.UTF8.GetString(Message, _index, 15).Replace("\0", string.Empty);
            _index += 15;
            //连接配置类型
            ((SyncConfigEntity)_result).SyncPointType = Message[_index]; _index++;
            //配置备注
            byte _remarkLength = Message[_index]; _index++;
            ((SyncConfigEntity)_result).Remark = Encoding.UTF8.GetString(Message, _index, _remarkLength);
            _index += _remarkLength;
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
