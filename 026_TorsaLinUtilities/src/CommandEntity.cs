/*
 * Holds the state of one outgoing command for retry and reply matching: how often and when it was
 * sent, the SEQ and ClientSEQ numbers, the terminal code and client session, the raw bytes to
 * send, and the decoded UDP or TCP protocol entity behind it. Every member is a plain get/set pair
 * with no checks, so any retry or reset rules belong to the callers. SyncPoint is an untyped
 * object that callers block on; this class never locks or signals it.
 */
using System;

namespace TorsaLin.Utilities
{
    /// <summary>
    /// 发送指令重试实体
    /// </summary>
    public class CommandEntity
    {

        /// <summary>
        /// 发送次数，成功或最后一次失败后清零
        /// </summary>
        private int _count = 0;

        /// <summary>
        /// 最后一次发送的时间，成功或最后一次失败后清零
        /// </summary>
        private DateTime _lastSendTime = System.DateTime.Now;

        /// <summary>
        /// 发送次数，成功或最后一次失败后清零
        /// </summary>
        public int SendCount
        {
            get { return _count; }
            set { _count = value; }
        }

        /// <summary>
        /// 最后一次发送的时间，成功或最后一次失败后清零
        /// </summary>
        public DateTime LastSendTime
        {
            get
            {
                // Starts at construction time rather than DateTime.MinValue, so an entity that was
                // never sent still reports a recent send time.
                return _lastSendTime;
            }
            set
            {
                this._lastSendTime = value;
            }
        }

        /// <summary>
        /// 应用层指令编号
        /// </summary>
        private int _SEQ;

        /// <summary>
        /// 应用层指令编号
        /// </summary>
        public int SEQ
        {
            get { return _SEQ; }
            set { _SEQ = value; }
        }

        /// <summary>
        /// 该接口数据原数据.
        /// </summary>
        private TorsaLin.Utilities.Protocol.BaseUdpProtocolEntity _protocolEntity;

        /// <summary>
        /// TCP counterpart of ProtocolEntity; the UDP and TCP slots are separate fields, and
        /// setting one leaves the other unchanged.
        /// </summary>
        private TorsaLin.Utilities.Protocol.BaseTcpProtocolEntity _tcpToolObject;

        public TorsaLin.Utilities.Protocol.BaseUdpProtocolEntity ProtocolEntity
        {
            get { return _protocolEntity; }
            set { _protocolEntity = value; }
        }

        public TorsaLin.Utilities.Protocol.BaseTcpProtocolEntity ClientProtocolEntity
        {
            get { return _tcpToolObject; }
            set { _tcpToolObject = value; }
        }


        /// <summary>
        /// 这个对象用在同步阻塞。
        /// 如服务器通过UDP向终端请求数据mock应答返回，在该应答未返回给请求响应时，该线程会停止等待。
        /// </summary>
        private object _syncPoint;

        /// <summary>
        /// 这个对象用在同步阻塞。
        /// 如服务器通过UDP向终端请求数据mock应答返回，在该应答未返回给请求响应时，该线程会停止等待。
        /// </summary>
        public object SyncPoint
        {
            get { return _syncPoint; }
            set { _syncPoint = value; }
        }


        /// <summary>
        /// 终端编码
        /// </summary>
        private uint _terminalCode;

        /// <summary>
        /// 终端编码
        /// </summary>
        public uint TerminalCode
        {
            get { return _terminalCode; }
            set { _terminalCode = value; }
        }


        /// <summary>
        /// 客户端Session，由终端产生。流水号唯一标识一个数据包。
        /// </summary>
        private string _sessionId;

        /// <summary>
        /// 客户端Session，由终端产生。流水号唯一标识一个数据包。
        /// </summary>
        public string ClientSessionID
        {
            get { return _sessionId; }
            set { _sessionId = value; }
        }


        /// <summary>
        /// 应用层指令序列号
        /// </summary>
        private int _SEQ_Custome;

        /// <summary>
        /// 应用层指令序列号
        /// </summary>
        public int ClientSEQ
        {
            get { return _SEQ_Custome; }
            set { _SEQ_Custome = value; }
        }

        /// <summary>
        /// 撰写的时候怕出问题使用了CommandBytes[] 而不是Stream 或Class k
        /// </summary>
        private byte[] _commandBytes;

        /// <summary>
        /// 撰写的时候怕出问题使用了CommandBytes[] 而不是Stream 或Class k
        /// </summary>
        public byte[] CommandBytes
        {
            // Returns the stored array reference itself, so changes a caller makes to the array
            // after assigning it show through this property.
            get { return _commandBytes; }
            set { _commandBytes = value; }
        }


        /// <summary>
        /// Leaves every field at its initializer: SendCount 0, LastSendTime the construction time,
        /// references null and numeric codes 0.
        /// </summary>
        public CommandEntity() { }
    }
}
