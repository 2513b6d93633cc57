/*
 * ProcessEnter 的另一半：ACCESSTYPE 为 0x01、0x10、0x11 的转发目标。
 * 0x01 位：经 MultiplySendHelper 的发送线程发送（TargetConnType.Multiply），否则直接在连接上发送；
 * 0x10 位：服务端模式，在 HOSTPORT 上以 ForwardServer 等候目标平台连入，数据发往最近连入的连接；
 * 否则作为客户端连接 HOSTNAME:HOSTPORT（CreateForwardProcess0x00）。
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using torsaLin.Logs;
using TorsaLin.Forward.Connection;
using TorsaLin.Forward.DBEntity;
using TorsaLin.Utilities.BaseSocket;

namespace TorsaLin.Forward.Core
{
    public partial class ProcessEnter
    {
        /// <summary>
        /// 客户端连接,多线程发送
        /// </summary>
        protected ForwardProcess CreateForwardProcess0x01(Accessinformation item, ProtocolConfigureEntity curPortocol, Dictionary<string, IForwardProtocolPlugin> plugins)
        {
            // Builds the same client-mode process as access type 0x00, then switches only its
            // target connection to the shared send thread.
            var process = CreateForwardProcess0x00(item, curPortocol, plugins);
            // The connection made by CreateForwardProcess0x00 is changed in place, and the process
            // is returned as built.
            SetMultiplySend(process.Parses.TargetNodeSend.TargetConn);
            return process;
        }

        /// <summary>
        /// 服务端等候目标连入,直接发送
        /// </summary>
        protected ForwardProcess CreateForwardProcess0x10(Accessinformation item, ProtocolConfigureEntity curPortocol, Dictionary<string, IForwardProtocolPlugin> plugins)
        {
            // The empty callback leaves each accepted connection as ForwardServer made it, so data
            // is sent directly on it.
            return CreateServerForwardProcess(item, curPortocol, plugins, conn => { });
        }

        /// <summary>
        /// 服务端等候目标连入,多线程发送
        /// </summary>
        protected ForwardProcess CreateForwardProcess0x11(Accessinformation item, ProtocolConfigureEntity curPortocol, Dictionary<string, IForwardProtocolPlugin> plugins)
        {
            // SetMultiplySend runs on each accepted connection before that connection becomes the
            // target, so every newly connected platform also goes through the send thread.
            return CreateServerForwardProcess(item, curPortocol, plugins, SetMultiplySend);
        }

        private ForwardProcess CreateServerForwardProcess(Accessinformation item, ProtocolConfigureEntity curPortocol, Dictionary<string, IForwardProtocolPlugin> plugins, Action<ITargetConnection> accepted)
        {
            int dbc = 0;
            IPEndPoint endPoint = null;
            // HOSTNAME must be an IP address literal, because IPAddress.Parse throws
            // FormatException on a host name. Without HOSTPORT the end point stays null.
            if (item.HOSTPORT.HasValue) { endPoint = new IPEndPoint(IPAddress.Parse(item.HOSTNAME), (int)item.HOSTPORT.Value); }
            // A missing VER becomes 0 here, and a missing SERIAL becomes 0 below.
            var ver = curPortocol.VER.HasValue ? (double)curPortocol.VER.Value : 0;
            var process = new ServerForwardProcess()
            {
                ProtocolPluginVer = ver,
                TargetName = curPortocol.PROTOCOLNAME,
                Parameter = new Dictionary<string, object>() {
                    {"uid",item.ACCESSUSER },
                    {"pwd",item.ACCESSUSERPASSWD },
                    {"accessinfo",item }
            }
            };
            // TargetDBType comes from the plugin registered under PROTOCOLMODE and stays 0 when no
            // plugin has that key. The cast requires such a plugin to implement IForwardTarget.
            if (plugins.ContainsKey(curPortocol.PROTOCOLMODE))
            {
                dbc = ((IForwardTarget)plugins[curPortocol.PROTOCOLMODE]).TargetDBType;
            }
            // The listener and the background cycles start here, before the value checker and the
            // protocol serial are assigned below.
            process.StartServer(dbc, endPoint, accepted);

            process.Parses.DbcValueCheckerParse = CheckerPaser.Instance.GenerationProtocolValueChecker(curPortocol);
            process.Parses.ProtocolSerial = curPortocol.SERIAL.HasValue ? (long)curPortocol.SERIAL.Value : 0L;

            LogProvider.Create().Write(EventType.Information, string.Format("用户:{0},服务端:{1},描述:{2},模块信息:{3}", item.ACCESSUSER, endPoint, curPortocol.PROTOCOLNAME, "ver:" + curPortocol.VER));
            TorsalinAccess.FowardTargets.Add(process);
            return process;
        }

        /// <summary>
        /// 目标连接改为经 MultiplySendHelper 发送
        /// </summary>
        private void SetMultiplySend(ITargetConnection conn)
        {
            // The handler and Start are applied to the MultiplySendHelper singleton on every call.
            // The handler set last, this instance's MultiplySend, serves every connection pushed
            // to the helper.
            MultiplySendHelper.Instance.SendHandler = MultiplySend;
            MultiplySendHelper.Instance.Start();
            conn.ConnType = TargetConnType.Multiply;
            // Each send is queued under the connection's target end point text, with its socket at
            // send time and TCP as the protocol. Here c is the connection passed in when sending.
            conn.MultiplySendHandler = (data, c) => MultiplySendHelper.Instance.Push(c.TargetEndPoint.ToString(), c.Socket, c.TargetEndPoint, data, ProtocolType.Tcp);
        }

        /// <summary>
        /// Hands the frame to the asynchronous send helper and returns true without checking the
        /// outcome. The end point argument is not used.
        /// </summary>
        private bool MultiplySend(byte[] data, Socket socket, EndPoint ep)
        {
            multiplySocketSend.SendToAsync(socket, data);
            return true;
        }

        /// <summary>
        /// One send helper per ProcessEnter, shared by all of its multiply connections.
        /// </summary>
        private AsyncSocketSendHelper multiplySocketSend = new AsyncSocketSendHelper();

        /// <summary>
        /// 服务端模式的转发目标:目标平台连入 ForwardServer 后,数据发往该连接
        /// </summary>
        protected class ServerForwardProcess : ForwardProcess
        {
            /// <summary>
            /// Each server-mode process owns its own listener.
            /// </summary>
            private ForwardServer server = new ForwardServer();

            public void StartServer(int targetDbType, IPEndPoint ep, Action<ITargetConnection> accepted)
            {
                // New queues replace any the process already held, so data queued before this call
                // is dropped.
                ForwardDataQueue = new ConcurrentQueue<ForwardData>();
                OTAForwardQueue = new ConcurrentQueue<OTAForwardData>();
                TargetDBType = targetDbType;
                //连入之前的连接对象没有Socket,数据不发送
                Parses.TargetNodeSend.Init(ep);
                // Each accepted client replaces the previous target, so data goes to the
                // connection that arrived last. The callback runs first, so a multiply setting is
                // in place before the connection is used.
                server.OnAccepted = cli =>
                {
                    accepted(cli.TarClient);
                    Parses.TargetNodeSend.TargetConn = cli.TarClient;
                };
                // Only the port goes to the server. The address from HOSTNAME is used only for the
                // placeholder connection made by Init.
                server.Start(ep.Port);
                // The OTA and send cycles start as separate tasks that run alongside the listener.
                Task.Factory.StartNew(CycleOTAEntity);
                Task.Factory.StartNew(CycleSendToTarget);
            }
        }
    }
}
