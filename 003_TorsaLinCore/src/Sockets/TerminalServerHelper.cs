/*
 * Listens for UDP terminal datagrams on one address and port. Init builds a UDPServerHelper sized
 * by MaxTerminalCount and registers CallBack, so Init must run before Start. CallBack copies the
 * received bytes, drops and logs data failing Check, and otherwise records the copy and queues the
 * receive state to UdpDataBuffer.
 */
using System;
using System.Net;
using torsaLin.Logs;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.BaseSocket;
using TorsaLin.Core.Module;

namespace TorsaLin.Core.Sockets
{
    /// <summary>
    /// UDP监听的通讯帮助类
    /// </summary>
    public class TerminalServerHelper : ISocket
    {
        /// <summary>
        /// 监听服务的Ip地址
        /// </summary>
        private IPAddress _ipAddress;

        /// <summary>
        /// 监听服务的监听端口
        /// </summary>
        private int _port;

        private UDPServerHelper _helper;

        /// <summary>
        /// 初始化监听服务
        /// </summary>
        /// <param name="ipAddress">地址</param>
        /// <param name="port">端口</param>
        public void Init(IPAddress ipAddress, int port)
        {
            _ipAddress = ipAddress;
            _port = port;
            IsRunning = true;
            _helper = new UDPServerHelper(CoreConfig.Create().MaxTerminalCount);
            _helper.Init(CallBack);
        }

        /// <summary>
        /// 启动监听服务
        /// </summary>
        public void Start()
        {
            _helper.Start(_ipAddress, _port);
        }

        /// <summary>
        /// 停止监听服务
        /// </summary>
        public void Stop()
        {
            IsRunning = false;
            if (_helper != null) _helper.Stop();


        }

        public bool IsRunning { get; set; }

        /// <summary>
        /// 监听服务数据接受回调
        /// </summary>
        /// <param name="so">数据接受对象</param>
        private void CallBack(StateObject so)
        {
            // Exactly so.Length bytes are copied from the buffer segment starting at
            // ReceiveBuffer.Offset, so the check and the record see this datagram alone.
            var receiveData = new Byte[so.Length];
            Buffer.BlockCopy(so.ReceiveBuffer.Data, so.ReceiveBuffer.Offset, receiveData, 0, so.Length);
            if (!receiveData.Check())
            {
                // A rejected state object goes back to its pool here; an accepted one is handed to
                // UdpDataBuffer and is not returned here, so the consumer of that buffer then
                // holds it.
                so.Pool.Push(so);
                LogProvider.Create().Write(EventType.Error, "校验未通过数据:" + receiveData.ByteArray2HexString(" "));
                return;
            }
            TerminalMessageRecord.Create().Push(receiveData);
            UdpDataBuffer.Create().Push(so);

        }
    }
}
