/*
 * Records one command sent to or received from a unit. It holds the raw bytes and the parsed
 * protocol entity, how many times and when it was last sent, its byte sequence number, and the
 * identifiers of the client request it belongs to (session, sequence, flag, message sequence and
 * id), plus VIN and operator. Every member is a plain field behind a property, with no validation
 * or locking. TerminalEntity.ActivityCommand stores these records under a byte key, the same type
 * as Seq here.
 */
using System;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Utilities
{
    /// <summary>
    /// 终端接收发送的命令记录
    /// </summary>
    public class CommandRecordEntity
    {
        private bool _isAutoCommand;
        /// <summary>
        /// Sets IsAutoCommand to false and CmdSource to 0, which are already the field defaults.
        /// SendCount stays 0, LastSendTime stays DateTime.MinValue, and every reference member
        /// stays null.
        /// </summary>
        public CommandRecordEntity()
        {

            IsAutoCommand = false;

            CmdSource = 0;
        }

        /// <summary>
        /// 自动命令
        /// </summary>
        public bool IsAutoCommand
        {
            get
            {
                return _isAutoCommand;
            }
            set
            {
                _isAutoCommand = value;
            }
        }

        private byte _cmdSource;

        /// <summary>
        /// 命令来源
        /// </summary>
        public byte CmdSource
        {
            get { return _cmdSource; }
            set { _cmdSource = value; }
        }

        private int _sendCount;

        /// <summary>
        /// 发送次数
        /// </summary>
        public int SendCount 
        {
            get 
            {
                return _sendCount;
            }
            set 
            {
                _sendCount = value;
            }
        }

        /// <summary>
        /// default(DateTime) is DateTime.MinValue, so until assigned this reports that value, not a
        /// current time.
        /// </summary>
        private DateTime _lastSendTime;

        /// <summary>
        /// 最后发送时间
        /// </summary>
        public DateTime LastSendTime 
        {
            get 
            {
                return _lastSendTime;
            }
            set 
            {
                _lastSendTime = value;
            }
        }

        /// <summary>
        /// Byte-sized, holding 0 to 255.
        /// </summary>
        private byte _seq;

        public byte Seq
        {
            get 
            {
                return _seq;
            }
            set { _seq = value; }
        }

        private TerminalBaseProtocolEntity _protocolEntity;

        /// <summary>
        /// 协议实体
        /// </summary>
        public TerminalBaseProtocolEntity ProtocolEntity
        {
            get { return _protocolEntity; }
            set { _protocolEntity = value; }
        }

        /// <summary>
        /// Null until assigned. The property hands out the array itself, so changes made through
        /// the returned reference alter the stored bytes.
        /// </summary>
        private byte[] _commandBytes;

        /// <summary>
        /// 命令字节
        /// </summary>
        public byte[] CommandBytes
        {
            get { return _commandBytes; }
            set { _commandBytes = value; }
        }

        private uint _terminalCode;

        /// <summary>
        /// The same uint type as TerminalEntity.TerminalCode.
        /// </summary>
        public uint TerminalCode
        {
            get { return _terminalCode; }
            set { _terminalCode = value; }
        }

        /// <summary>
        /// 请求会话ID
        /// </summary>
        private string _clientSessionID;

        public string ClientSessionID
        {
            get 
            {
                return _clientSessionID;
            }
            set 
            {
                _clientSessionID = value;
            }
        }

        /// <summary>
        /// The client-side identifiers use different widths: ClientSEQ is an int, ClientMessageSeq
        /// a ushort and ClientMessageId a byte. Values copied in from wider types must fit these
        /// ranges.
        /// </summary>
        private int _clientSEQ;

        private string _clientFlag;

        private ushort _clientMessageSeq;

        private byte _clientMessageId;

        /// <summary>
        /// 客户端SEQ
        /// </summary>
        public int ClientSEQ
        {
            get 
            {
                return _clientSEQ;
            }
            set 
            {
                _clientSEQ = value;
            }
        }

        /// <summary>
        /// 客户端标识
        /// </summary>
        public string ClientFlag
        {
            get 
            {
                return this._clientFlag;
            }
            set 
            {
                this._clientFlag = value;
            }
        }

        /// <summary>
        /// 客户端报文
        /// </summary>
        public ushort ClientMessageSeq
        {
            get 
            {
                return this._clientMessageSeq;
            }
            set 
            {
                this._clientMessageSeq = value;
            }
        }

        /// <summary>
        /// 客户端消息ID
        /// </summary>
        public byte ClientMessageId
        {
            get 
            {
                return this._clientMessageId;
            }
            set 
            {
                this._clientMessageId = value;
            }
        }

        /// <summary>
        /// 绑定的VIN码
        /// </summary>
        private string _vinno;

        /// <summary>
        /// 绑定的VIN码
        /// </summary>
        public string VinNo
        {
            get { return this._vinno; }
            set
            {
                this._vinno = value;
            }
        }
        /// <summary>
        /// 操作人
        /// </summary>
        private string _operaterId;

        /// <summary>
        /// 操作人
        /// </summary>
        public string OperaterId
        {
            get { return this._operaterId; }
            set
            {
                this._operaterId = value;
            }
        }
    }
}
