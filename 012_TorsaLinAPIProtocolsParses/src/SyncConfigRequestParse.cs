/*
 * Builds and reads the request for data-sync configuration, whose body holds only a service tag
 * name. Create writes the inherited header, a length byte and the name's UTF-8 bytes, then calls
 * CreateMessageEndless with the body start and returns the Escape result. Decompose reads the
 * header through ParseMessageHeader and decodes the same length-prefixed name.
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
    /// 数据同步请求数据
    /// </summary>
    public class SyncConfigRequestParse : TcpParsing, ITcpParse
    {
        /// <summary>
        /// 表示一个两字节无符号整数类型。
        /// </summary>
        public ushort MSGSEQ { get { return 0xaa00; } }

        private static string summary = "请求数据同步配置数据";
        /// <summary>
        /// 创建协议
        /// </summary>
        /// <param name="Entity">要创建协议的实体</param>
        /// <returns>报文</returns>
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            // Null, or any entity that is not a SyncConfigRequestEntity, yields null instead of a
            // message.
            SyncConfigRequestEntity _entity = Entity as SyncConfigRequestEntity;
            if (_entity == null) return null;

            List<byte> _msgContext = new List<byte>(200);


            this.CreateMessageHeader(Entity, ref _msgContext);

            int _msgHeaderPos = _msgContext.Count;

            byte _tagNameLength = 0;
            // A null or empty tag name becomes a single zero length byte, which Decompose reads
            // back as an empty string.
            if (string.IsNullOrEmpty(_entity.TagName))
            {
                _msgContext.Add(_tagNameLength);
            }
            else
            {
                byte[] _bytesTmp = Encoding.UTF8.GetBytes(_entity.TagName);
                _tagNameLength = (byte)_bytesTmp.Length;
                _msgContext.Add(_tagNameLength);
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
            BaseTcpProtocolEntity _result = new SyncConfigRequestEntity();

            int _index = 0;
            this.ParseMessageHeader(Message, ref _index, ref _result);
            //服务标签 
            byte _servicTagLength = Message[_index]; _index++;
            // The tag bytes are copied into their own array sized by the length byte before
            // decoding; a length of zero gives an empty array and an empty name.
            byte[] _tagNameValueBytes = new byte[_servicTagLength];
            System.Buffer.BlockCopy(Message, _index, _tagNameValueBytes, 0, _servicTagLength);
            ((SyncConfigRequestEntity)_result).TagName = Encoding.UTF8.GetString(_tagNameValueBytes, 0, _tagNameValueBytes.Length);
            _index += _servicTagLength;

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
