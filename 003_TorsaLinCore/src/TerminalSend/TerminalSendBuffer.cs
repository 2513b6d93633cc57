/*
 * Frames for terminals wait here and one worker sends them in order: it encodes each through
 * BaseUdpProtocolEntityMethod and sends it on the terminal's socket, a TCP terminal the frame
 * escaped between its 0x68 head and 0x16 end (67 01/02/03, as GetFramex6702Tox68 undoes it), a UDP
 * terminal the frame as is to its end point. Each frame sent goes to the terminal's send log.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using torsaLin.Logs;
using TorsaLin.Protocol.Manager;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Core.TerminalSend
{
    /// <summary>
    /// 向终端发送的指令队列
    /// </summary>
    public class TerminalSendBuffer
    {
        /// <summary>
        /// Created when the type is first used, so the first read of Instance also runs the
        /// constructor and starts the single send thread.
        /// </summary>
        private static readonly TerminalSendBuffer instance = new TerminalSendBuffer();

        public static TerminalSendBuffer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 等待发送队列
        /// </summary>
        internal Queue<TerminalSendEntity> queue = new Queue<TerminalSendEntity>(3000);

        /// <summary>
        /// 终端发送日志
        /// </summary>
        protected WriteSendLog2 sendLog = new WriteSendLog2();

        /// <summary>
        /// SendWorker uses this to turn each queued entity into the frame bytes that are sent and
        /// logged.
        /// </summary>
        protected IBaseUdpProtocolEntityMethod ProtocolMethod = BaseUdpProtocolEntityMethod.Instance;

        /// <summary>
        /// The constructor is protected, so Instance gives the only instance here. It starts one
        /// TaskEx running SendToTerminal and registers it with ThreadManager. The queue is
        /// therefore drained by exactly one thread, which keeps frames in the order they were
        /// pushed.
        /// </summary>
        protected TerminalSendBuffer()
        {
            TaskEx task = new TaskEx(SendToTerminal)
            {
                AutoReRun = true,
                StartTime = DateTime.Now,
                ThreadName = "TerminalSendBuffer ,向终端发送指令的线程"
            };
            task.Start();
            ThreadManager.Instance.Add(task);
        }

        /// <summary>
        /// 压入要发送到终端的协议
        /// </summary>
        /// <param name="protocol">终端协议</param>
        /// <param name="terminal">终端</param>
        /// <param name="point">终端的远程地址(UDP)</param>
        /// <param name="remark">发送日志备注</param>
        public void Push(BaseUdpProtocolEntity protocol, TerminalEntity terminal, EndPoint point, string remark = null)
        {
            // When no end point is given, the terminal's RemoteIpEP is used. Point only matters
            // for UDP sockets; a TCP send ignores it.
            var entity = new TerminalSendEntity
            {
                Protocol = protocol,
                Terminal = terminal,
                Point = point ?? terminal.RemoteIpEP,
                Remark = remark
            };
            // Queue is not thread-safe and the worker dequeues at the same time, so every access
            // to it goes through this lock.
            lock (queue)
            {
                queue.Enqueue(entity);
            }
        }

        /// <summary>
        /// The loop never exits. An exception from SendWorker is logged and the loop goes on, so
        /// one bad frame does not stop sending. The entity that caused it has already been
        /// dequeued, so it is dropped.
        /// </summary>
        private void SendToTerminal()
        {
            while (true)
            {
                try
                {
                    SendWorker();
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Warning, string.Format(
                        " 方法TerminalSendBuffer.SendToTerminal(),出现末处理异常:{0}", ex));
                }
            }
        }

        /// <summary>
        /// Takes at most one entity per call. It holds the lock only while dequeuing, so Push is
        /// not blocked during encoding or socket I/O.
        /// </summary>
        private void SendWorker()
        {
            TerminalSendEntity entity = null;
            lock (queue)
            {
                if (queue.Count > 0)
                {
                    entity = queue.Dequeue();
                }
            }
            if (entity == null)
            {
                // With an empty queue it sleeps 2 ms instead of spinning on the lock.
                Thread.Sleep(2);
                return;
            }

            var bytes = ProtocolMethod.GetBuffer(entity.Protocol);
            var socket = entity.Terminal.CurrentSocket;
            // A terminal with no socket has its frame dropped, not queued again.
            if (socket == null)
            {
                LogProvider.Create().Write(EventType.Warning, string.Format("终端{0}没有可用的连接,指令未发送.", entity.Protocol.TerminalCode));
                return;
            }
            try
            {
                // TCP gets the escaped frame on the connected socket. UDP gets the raw bytes sent
                // to the entity's end point.
                if (socket.ProtocolType == ProtocolType.Tcp)
                {
                    socket.Send(TcpEscape(bytes));
                }
                else
                {
                    socket.SendTo(bytes, entity.Point);
                }
            }
            catch (SocketException ex)
            {
                LogProvider.Create().Write(EventType.Warning, string.Format("向终端{0}发送失败:{1}", entity.Protocol.TerminalCode, ex.Message));
                return;
            }
            catch (ObjectDisposedException)
            {
                LogProvider.Create().Write(EventType.Warning, string.Format("向终端{0}发送失败:连接已关闭", entity.Protocol.TerminalCode));
                return;
            }
            entity.Terminal.LastReciveOrSendTime = DateTime.Now;
            // The log holds the unescaped frame. Afn is hex without padding and the bytes are
            // joined hex, so Afn 0x0A and bytes {0x68, 0x16} give "AFN:A ... 6816".
            sendLog.Write(entity.Protocol.TerminalCode, "AFN:" + entity.Protocol.Afn.ToString("X") + " SEQ:" + entity.Protocol.Seq + " " +
                BitConverter.ToString(bytes).Replace("-", string.Empty) + (entity.Remark == null ? string.Empty : " " + entity.Remark));
        }

        /// <summary>
        /// TCP 发送:帧头 0x68 与帧尾 0x16 之间转义
        /// </summary>
        private static byte[] TcpEscape(byte[] frame)
        {
            // Keeps the first and last byte as they are and escapes only the bytes between them. A
            // frame shorter than 2 bytes makes this allocation throw, and SendToTerminal catches
            // and logs it.
            var inner = new byte[frame.Length - 2];
            Buffer.BlockCopy(frame, 1, inner, 0, inner.Length);
            inner = inner.TcpReolacex68tox6702();
            // The length is the escaped interior plus the two kept bytes. For example, 3 interior
            // bytes that grow to 4 after escaping give a 6-byte result.
            var result = new byte[inner.Length + 2];
            result[0] = frame[0];
            Buffer.BlockCopy(inner, 0, result, 1, inner.Length);
            result[result.Length - 1] = frame[frame.Length - 1];
            return result;
        }
    }

    /// <summary>
    /// 等待发送到终端的一条指令
    /// </summary>
    internal class TerminalSendEntity
    {
        public BaseUdpProtocolEntity Protocol { get; set; }

        public TerminalEntity Terminal { get; set; }

        public EndPoint Point { get; set; }

        public string Remark { get; set; }
    }
}
