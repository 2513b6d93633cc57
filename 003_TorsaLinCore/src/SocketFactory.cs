/*
 * Builds every listener from CoreConfig.OptionConfig and starts them in a fixed order: the HTTP
 * information server, one UDP TerminalServerHelper per configured IP and port pair, one
 * TerminalTCPServerHelper on all addresses at TCPPort, and one ScmdListenHelper per IP on CPort.
 * Each ISocket helper is kept in a list so Stop can stop it, and the HTTP server is stopped after
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using TorsaLin.Core.Sockets;
using TorsaLin.Utilities;

namespace TorsaLin.Core
{
    public class SocketFactory
    {
        private static SocketFactory _instance;
        /// <summary>
        /// Creates the shared factory on the first call; later calls return that same object.
        /// </summary>
        public static SocketFactory CreateInstance()
        {
            // ReSharper disable once ConvertPropertyToExpressionBody
            return _instance ?? (_instance = new SocketFactory());
        }

        private readonly List<ISocket> _listSOcket;

        InformationServerHelper _iServer;
        public SocketFactory()
        {
            if (_listSOcket == null)
                _listSOcket = new List<ISocket>();
        }

        public void Start()
        {
            StartHttp(); 
            StartUdpListen();
            StartTerminalTCPServerHelper();
            StartTcpServer();
        }


        public void Stop()
        {
            // Helpers are stopped in the order they were added; an exception thrown from one
            // helper's Stop ends the loop and skips the HTTP server.
            lock (_listSOcket)
            {
                foreach (var serverHelper in _listSOcket)
                {
                    serverHelper.Stop();
                }
            }

            if (_iServer != null) _iServer.Stop();
        }

        private IEnumerable<IPAddress> GetLocalIpAddress()
        {
            var s = CoreConfig.Create().OptionConfig.IpAddress;
           
            // IPAddress.Parse throws FormatException on an entry that is not an address, which
            // ends Start after the HTTP server has already started.
            return s.Select(IPAddress.Parse).ToArray();
        }
        private void StartTerminalTCPServerHelper()
        {
            var helper = new TerminalTCPServerHelper();
            helper.Init(IPAddress.Any, CoreConfig.Create().OptionConfig.TCPPort);
            helper.Start();
            _listSOcket.Add(helper);
        }

        /// <summary>
        /// 启动UDP监听
        /// </summary>
        private void StartUdpListen()
        {
            var ipAddress = GetLocalIpAddress();
            foreach (var address in ipAddress)
            {

                // Listeners multiply: two addresses with ports 5000 and 5001 give four UDP
                // helpers, each bound to one address and port pair.
                foreach (var i in CoreConfig.Create().OptionConfig.Port)
                {
                    var helper = new TerminalServerHelper();
                    helper.Init(address, i);
                    helper.Start();
                    _listSOcket.Add(helper);
                }
            }

        }
        /// <summary>
        /// 启动Http监听
        /// </summary>
        private void StartHttp()
        {
          _iServer= new InformationServerHelper();
          _iServer.Init(CoreConfig.Create().OptionConfig.HttpUrl);
          _iServer.Start();
        }

        //启动tcp监听服务器
        private void StartTcpServer()
        {
            var ipAddress = GetLocalIpAddress();
            foreach (var address in ipAddress)
            {
                var helper = new ScmdListenHelper();
                helper.Init(address, CoreConfig.Create().OptionConfig.CPort);
                helper.Start();
                _listSOcket.Add(helper);

            }
        }

    }
}
