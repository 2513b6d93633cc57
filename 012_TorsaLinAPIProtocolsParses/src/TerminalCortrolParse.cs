/*
 * Serializes a terminal control command, made of a terminal code and a list of control units, and
 * reads it back. Each unit is written as its DATA_ITEM followed by a payload chosen by that value.
 * Value 8 carries a date as DateTime ticks, 11 carries a length-prefixed UTF-8 file name, and any
 * other value carries nothing. Decompose mirrors that switch by creating a CheckTime, a
 * DelSdFileORDir or a bare ProtocolUnitEntity. A new unit type therefore needs the same case on
 * both sides, or the offsets of every later unit shift.
 */
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.API.Protocols.Entitys.Controls;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.API.Protocols.Parses
{
    /// <summary>
    /// 控制协议
    /// </summary>
    public class TerminalCortrolParse : TcpParsing, ITcpParse
    {
        /// <summary>
        /// 表示一个两字节无符号整数类型。
        /// </summary>
        public ushort MSGSEQ { get { return 0x705; } }
        private static string summary = "控制协议";
        /// <summary>
        /// 创建协议
        /// </summary>
        /// <param name="Entity">要创建协议的实体</param>
        /// <returns>报文</returns>
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            TerminalControl _entity = Entity as TerminalControl;
            if (_entity == null) return null;

            List<byte> _msgContext = new List<byte>(200);

            this.CreateMessageHeader(Entity, ref _msgContext);
            //报文体分界位置
            int _msgHeaderPos = _msgContext.Count;

            // Written with BitConverter in the machine's byte order and read back by ToUInt32 as
            // four bytes.
            byte[] _terminalCode = BitConverter.GetBytes(_entity.TerminalCode);
            _msgContext.AddRange(_terminalCode);
            if (_entity.ProtocolUnitEntities!=null)
            {
                // The unit count is a single byte, and Decompose loops exactly that many times.
                _msgContext.Add((byte)_entity.ProtocolUnitEntities.Count);
                foreach (ProtocolUnitEntity item in _entity.ProtocolUnitEntities)
                {
                    // DATA_ITEM comes first so the reader can pick how to read the payload;
                    // Decompose reads it as two bytes.
                    _msgContext.AddRange(BitConverter.GetBytes(item.DATA_ITEM));
                    switch (item.DATA_ITEM)
                    {
                        case 8:
                            CheckTime _checkTimeEntity = item as CheckTime;
                            // The date travels as its 8-byte Ticks value.
                            _msgContext.AddRange(BitConverter.GetBytes(_checkTimeEntity.Date.Ticks));
                            break;
                        case 11:
                            DelSdFileORDir _delSdFileORDir = item as DelSdFileORDir;
                            byte _fileNameLength = 0;
                            if (string.IsNullOrEmpty(_delSdFileORDir.FileName))
                            {
                                _msgContext.Add(_fileNameLength);
                            }
                            else
                            {
                                byte[] _bytesTmp = Encoding.UTF8.GetBytes(_delSdFileORDir.FileName);
                                // A file name longer than 255 UTF-8 bytes cannot fit its length
                                // byte, so Create returns null for the whole message.
                                if (_bytesTmp.Length > byte.MaxValue) return null;
                                _fileNameLength = (byte)_bytesTmp.Length;
                                _msgContext.Add(_fileNameLength);
                                _msgContext.AddRange(_bytesTmp);
                            }
                            break;
                        // Other unit types write only their DATA_ITEM.
                        default:
                            break;
                    }
                    
                } 
            }
            else
            {
                // A null unit list is sent as a count of zero, which Decompose turns into an empty
                // list.
                _msgContext.Add(0);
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
            BaseTcpProtocolEntity _result = new TerminalControl();

            int _index = 0;
            this.ParseMessageHeader(Message, ref _index, ref _result);

            ((TerminalControl)_result).TerminalCode = BitConverter.ToUInt32(Message, _index);
            _index += 4;
            // The count byte bounds the loop; the list is always created, so a count of zero gives
            // an empty, non-null list.
            byte _protocolUnitEntityCount = Message[_index]; _index+=1;
            ((TerminalControl)_result).ProtocolUnitEntities=new List<ProtocolUnitEntity>();
            for (int i = 0; i < _protocolUnitEntityCount; i++)
            {
                ushort _currentDI = BitConverter.ToUInt16(Message,_index);_index+=2;
                ProtocolUnitEntity _tmp = null;
                switch (_currentDI)
                {
                    case 8:
                        CheckTime _checkTimeEntity =new CheckTime();
                        _tmp = _checkTimeEntity;
                        // ReadUlong takes _index by reference and must leave it past the 8 tick
                        // bytes, because the next unit's DATA_ITEM is read from there.
                        _checkTimeEntity.Date = new DateTime( (long)Message.ReadUlong(ref _index));
                        break;
                    case 11:
                        DelSdFileORDir _delSdFileORDir = new DelSdFileORDir();
                        _tmp = _delSdFileORDir;
                        // The single length byte goes into the first of four zeroed bytes, which
                        // are read as an Int32. On a little-endian machine, 0x0C yields 12, and
                        // the value stays between 0 and 255.
                        byte[] _FileNameLength=new byte[4];
                        _FileNameLength[0] = Message[_index];
                        int _fileNameLength = BitConverter.ToInt32(_FileNameLength, 0); _index += 1;
                        // With a zero length, FileName stays null, so a name sent as null or empty
                        // comes back as null.
                        if (_fileNameLength > 0)
                        {
                            _delSdFileORDir.FileName = Encoding.UTF8.GetString(Message, _index, _fileNameLength);
                        }
                        _index += _fileNameLength;
                        break;
                    default:
                        // Unknown DATA_ITEM values consume no payload bytes, matching Create's
                        // default case, and keep only the item code.
                        _tmp = new ProtocolUnitEntity{ DATA_ITEM=_currentDI};
                        break;
                }
                ((TerminalControl)_result).ProtocolUnitEntities.Add(_tmp);
            }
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
