/*
 * Holds per-client state: identity and timing properties, a rolling 16-bit sequence, the
 * sorted-by-insertion list of terminal codes the client serves, and a byte buffer of data waiting
 * to be sent to it. Terminals is changed under the writer lock of a ReaderWriterLock and read
 * under its reader lock in Exists. Outgoing bytes are appended by Add(IList<byte>) and drained all
 * at once by GetWaitSendMessage, both under a monitor lock on the buffer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Utilities
{
    /// <summary>
    ///     表示客户端实体
    /// </summary>
    public class ClientEntity
    {
        /// <summary>
        ///     协议消息队列
        /// </summary>
        private readonly Queue<BaseTcpProtocolEntity> _protocolEntities;

        /// <summary>
        ///     待发送消息队列
        /// </summary>
        private readonly List<byte> _messaeQueue;

        /// <summary>
        /// Guards Terminals and waits up to 10000 ms for a lock. ReaderWriterLock throws
        /// ApplicationException when that timeout expires.
        /// </summary>
        private readonly ReaderWriterLock _wrl;

        /// <summary>
        ///     初始化客户端实体
        /// </summary>
        /// <param name="initSeq"></param>
        public ClientEntity(int initSeq)
        {
            if (_protocolEntities == null)
                _protocolEntities = new Queue<BaseTcpProtocolEntity>(5000);
            if (Terminals == null)
                Terminals = new List<uint>(CoreConfig.Create().MaxTerminalCount);
            if (_wrl == null)
                _wrl = new ReaderWriterLock();
            if (_messaeQueue == null)
                _messaeQueue = new List<byte>(10485760);
            // Seq increments before it returns, so the first value read is initSeq + 1, which is 2
            // for the parameterless constructor.
            _seq = initSeq;
        }

        public ClientEntity() : this(1)
        {
        }

        /// <summary>
        ///     序列
        /// </summary>
        public ushort Seq
        {
            // Wraps after 65535: with _seq at 65535 the next value is 0, so 0 is returned.
            get
            {
                int current, next;
                do
                {
                    current = _seq;
                    next = current >= 65535 ? 0 : current + 1;
                } while (Interlocked.CompareExchange(ref _seq, next, current) != current);
                return Convert.ToUInt16(next);
            }
        }

        private int _seq;

        /// <summary>
        ///     客户端ID
        /// </summary>
        public string ClientID { get; set; }

        /// <summary>
        ///     设备special
        /// </summary>
        public int ConnectID { get; set; }

        /// <summary>
        ///     Session
        /// </summary>
        public string SessionID { get; set; }

        public DateTime LoginTime { get; set; }

        public DateTime LastSendOrReciveTime { get; set; }

        /// <summary>
        ///     客户端类型
        /// </summary>
        public Byte ClientType { get; set; }

        /// <summary>
        ///     可服务的终端队列
        /// </summary>
        public List<UInt32> Terminals { get; set; }

        /// <summary>
        ///     添加记录
        /// </summary>
        /// <param name="terminalcode"></param>
        public void Add(UInt32 terminalcode)
        {
            // A code that is already present is ignored. Otherwise GetIndexOf supplies the
            // position where the code is inserted.
            _wrl.AcquireWriterLock(10000);
            try
            {
                var idx = terminalcode.IndexOf(Terminals);
                if (idx != -1)
                    return;
                idx = terminalcode.GetIndexOf(Terminals);
                Terminals.Insert(idx, terminalcode);
            }
            finally
            {
                _wrl.ReleaseWriterLock();
            }
        }

        /// <summary>
        ///     删除记录
        /// </summary>
        /// <param name="terminalcode"></param>
        public void Remove(UInt32 terminalcode)
        {
            // A code that is not present is ignored.
            _wrl.AcquireWriterLock(10000);
            try
            {
                var idx = terminalcode.IndexOf(Terminals);
                if (idx < 0)
                    return;
                Terminals.RemoveAt(idx);
            }
            finally
            {
                _wrl.ReleaseWriterLock();
            }
        }

        /// <summary>
        ///     判断终端是否存在
        /// </summary>
        /// <param name="terminalcode"></param>
        /// <returns> </returns>
        public bool Exists(UInt32 terminalcode)
        {
            _wrl.AcquireReaderLock(10000);
            var idx = terminalcode.IndexOf(Terminals);
            _wrl.ReleaseReaderLock();
            return idx != -1;
        }

        /// <summary>
        ///     把需要发往前置机的数据发往这个缓冲区
        /// </summary>
        /// <param name="data"></param>
        public void Add(IList<Byte> data)
        {
            lock (_messaeQueue)
            {
                _messaeQueue.AddRange(data);
            }
        }

        /// <summary>
        ///     这个方法返回一个包含了终端数据的缓冲区.
        ///     如果没有需要发生的数据,返回null.
        ///     完成返回后,自动释放缓冲区内容,重置缓冲区.
        /// </summary>
        /// <returns></returns>
        public IList<Byte> GetWaitSendMessage()
        {
            // Copy and Clear happen under one lock that Add also takes, so bytes appended
            // concurrently land either in this batch or in the next one.
            lock (_messaeQueue)
            {
                if (_messaeQueue.Count > 0)
                {
                    var arry = new Byte[_messaeQueue.Count];
                    _messaeQueue.CopyTo(arry);
                    _messaeQueue.Clear();
                    return arry;
                }
            }
            // Returns null, not an empty list, when nothing is waiting.
            return null;
        }
    }
}
