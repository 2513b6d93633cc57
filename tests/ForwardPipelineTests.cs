/*
 * 转发平台：记录转为上海平台实时上报帧并经插件的编解码器解回，值检查器的编译，TCPReceiver 的分帧，
 * 记录经 ManualPlush → ForwardProcess → ForwardServer（回环、空闲端口）到达模拟平台并得到应答。
 * 配置取自 020_part/forward.sql（连接串在 tests/App.config）。
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using TorsaLin.Forward;
using TorsaLin.Forward.Caching;
using TorsaLin.Forward.Connection;
using TorsaLin.Forward.Core;
using TorsaLin.Forward.DBEntity;
using TorsaLin.Forward.Protocols.SH;
using TorsaLin.Forward.Protocols.SH.Entities;
using TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport;
using TorsaLin.Utilities.Extension;
using Xunit;

namespace TorsaLin.Tests
{
    public class ForwardPipelineTests
    {
        // 如 019 生成的记录：150 个变量，第 i 个的值为 i
        static BaseExchangeProtocolEntity Record(string md5)
        {
            // The value at 1-based position i is i, so a mapping that names position 21 reads 21m.
            return new BaseExchangeProtocolEntity
            {
                Vin = "A0000038C007A1234",
                TravelTime = new DateTime(2026, 12, 18, 10, 20, 30),
                Latitude = 31.123456m,
                Longitude = 121.654321m,
                GPSSpeed = 55,
                GPSDirection = 12,
                GPSMileage = 1234,
                IsGpsEffective = 0x11,
                Md5Code = md5,
                VariablesData = Enumerable.Range(1, 150).Select(i => (decimal)i).ToArray()
            };
        }

        [Fact]
        public void RecordConvertsToShFrameAndDecodesBack()
        {
            // The plugin below needs the loaded protocol configuration: its serial and its value
            // checkers.
            ConfigCaching.Instance.Start();
            var conf = ConfigCaching.Instance.ProtocolConfigList.Single();
            var plugin = new ForwardProtocolPlugin
            {
                ProtocolSerial = (long)conf.SERIAL.Value,
                DbcValueCheckerParse = CheckerPaser.Instance.GenerationProtocolValueChecker(conf)
            };
            var rec = Record("202cb962ac59075b964b07152d234b71");

            var ota = Assert.Single(plugin.TargetEntityConvert(new ForwardData { Vin = rec.Vin, SourceData = rec }));
            var frame = plugin.TargetNodeSend.GetBytes(ota.BaseForwardProtocol).Decape();
            // The test expects the big-endian value in bytes 25 and 26 to equal the frame's full
            // length.
            Assert.Equal(frame.Length, (frame[25] << 8) | frame[26]);
            // The byte before last must equal the XOR of every byte ahead of it.
            Assert.Equal(frame.Take(frame.Length - 2).Aggregate((a, b) => (byte)(a ^ b)), frame[frame.Length - 2]);

            int offset = 0;
            var back = (CarRealTimeReport)plugin.GetParse(plugin.GetConvertKey(frame)).Decompose(frame, ref offset);
            Assert.Equal(rec.Vin, back.Vin);
            // Six bytes from TravelTime: the year minus 2000 (26), then month, day, hour, minute
            // and second.
            Assert.Equal(new byte[] { 26, 12, 18, 10, 20, 30 }, back.DataCollectTime);
            // Five units, in this order; the casts below rely on it: index 0 mileage, 1 position,
            // 2 drive data, 4 battery pack.
            Assert.Equal(new byte[] { 2, 3, 4, 6, 7 }, back.RealUnit.Select(u => u.InfoTag));
            Assert.Equal(1234u, ((LeiJiMileage)back.RealUnit[0]).Mileage);
            var place = (DingWeiData)back.RealUnit[1];
            // Coordinates are scaled by 10^6, e.g. 31.123456 becomes 31123456. Status 0x11 is the
            // record's IsGpsEffective.
            Assert.Equal(new[] { 0x11u, 121654321u, 31123456u, 55u, 12u }, new uint[] { place.DingWeiStatus, place.Longitude, place.Latitude, place.Speed, place.Direction });
            // 映射表 …71：电机控制器温度为第 101 个变量，n-40
            Assert.Equal(61, ((QuDongJiData)back.RealUnit[2]).DianJiKongZhiQiWenDu);
            // 高压电池电流为第 21 个变量，(n+1000)*10；SOC 为第 22 个
            var pack = (DianChiBaoZongTiData)back.RealUnit[4];
            // Position 21 holds 21, so (21 + 1000) * 10 = 10210.
            Assert.Equal(10210, pack.GaoYaDianChiDianLiu);
            Assert.Equal(22, pack.Soc);

            // Md5Code 不在映射表中：只有里程和定位
            var unmapped = Assert.Single(plugin.TargetEntityConvert(new ForwardData { Vin = rec.Vin, SourceData = Record(Guid.NewGuid().ToString()) }));
            Assert.Equal(new byte[] { 2, 3 }, ((CarRealTimeReport)unmapped.BaseForwardProtocol).RealUnit.Select(u => u.InfoTag));
        }

        /// <summary>
        /// Expects a range that fails to compile ("n*;") to be skipped without stopping the rest.
        /// The "&lt;list&gt;" range yields no checker either, while a variable with no range gets
        /// one that passes values through.
        /// </summary>
        [Fact]
        public void CheckerPaserCompilesEachRangeAndGoesOnAfterAFailedOne()
        {
            var conf = new ProtocolConfigureEntity
            {
                VarTableList = new List<VarTableItemEntity>
                {
                    new VarTableItemEntity { VARIABLEID = 1, VARIABLENAME = "坏表达式", VALUERANGE = "n*;" },
                    new VarTableItemEntity { VARIABLEID = 2, VARIABLENAME = "列表值", VALUERANGE = "<list>0,1" },
                    new VarTableItemEntity { VARIABLEID = 3, VARIABLENAME = "电机控制器温度", VALUERANGE = "n-40;(n<-40||n>210)?0xFF:n" },
                    new VarTableItemEntity { VARIABLEID = 4, VARIABLENAME = "无范围" }
                }
            };

            var checkers = CheckerPaser.Instance.GenerationProtocolValueChecker(conf);

            Assert.Equal(new[] { "无范围", "电机控制器温度" }, checkers.Keys.OrderBy(k => k, StringComparer.Ordinal));
            // 100 - 40 = 60, which lies within -40..210, so 60 is kept.
            Assert.Equal(60m, checkers["电机控制器温度"].CheckGetValue(null, 100m));
            // 300 - 40 = 260, which is above 210, so the checker returns 0xFF, i.e. 255.
            Assert.Equal(255m, checkers["电机控制器温度"].CheckGetValue(null, 300m));
            Assert.Equal(7m, checkers["无范围"].CheckGetValue(null, 7m));
        }

        [Fact]
        public void TcpReceiverCutsFramesAcrossChunks()
        {
            var frames = new List<byte[]>();
            var receiver = new TCPReceiver
            {
                ParsePackegHandler = (bytes, conn) => { frames.Add(bytes); return null; },
                ProtocolReceivedHandler = (p, conn) => { }
            };
            // 首帧前有杂字节，首帧跨两块，第二帧紧接着并跨两块
            receiver.Receive(new byte[] { 0x00, 0x11, 0x7E, 0x23 });
            receiver.Receive(new byte[] { 0x23, 0x06, 0x7E, 0x7E, 0x23, 0x23, 0x02 });
            receiver.Receive(new byte[] { 0x01, 0x7E });
            // Each loop repeats a step until it reports nothing left to do. Bytes are cut into
            // frames first, and only then are the frames handed to ParsePackegHandler.
            while (receiver.ProcessBytes(false)) { }
            while (receiver.ParsePortocolItem(false)) { }

            Assert.Equal(new[] { new byte[] { 0x7E, 0x23, 0x23, 0x06, 0x7E }, new byte[] { 0x7E, 0x23, 0x23, 0x02, 0x01, 0x7E } }, frames);
        }

        /// <summary>
        /// Exposes CreateForwardProcess0x00 so the test can build a forward process aimed at its
        /// own target.
        /// </summary>
        class TestProcessEnter : ProcessEnter
        {
            public ForwardProcess Create0x00(Accessinformation item, ProtocolConfigureEntity conf, Dictionary<string, IForwardProtocolPlugin> plugins)
            {
                return CreateForwardProcess0x00(item, conf, plugins);
            }
        }

        [Fact]
        public void RecordTravelsFromManualPlushToForwardServer()
        {
            CoreTestSupport.EnoughThreads();
            var enter = new TestProcessEnter();
            // Loads the configuration into ConfigCaching before StartInAccess, and before the
            // Single() reads below.
            enter.StartLoadDbCaching();
            enter.StartInAccess();
            var conf = ConfigCaching.Instance.ProtocolConfigList.Single();
            var shipped = ConfigCaching.Instance.AccessinformationList.Single();
            // 如 019：插件程序集加入 ForwardProtocolPlugins
            ForwardProtocolPlugins.PluginsInstance.BaseAssembly.Add(typeof(ForwardCmdUnit).Assembly);
            // Runs after the plugin assembly is added, so GetProtocolPlugin below can find the
            // plugin.
            ForwardProtocolPlugins.PluginsInstance.InitFullDic();
            var plugin = ForwardProtocolPlugins.PluginsInstance.GetProtocolPlugin(2, 0.4);

            // 模拟上海平台（如 019 模拟服务端）在空闲端口上
            var reports = new BlockingCollection<CarRealTimeReport>();
            // Each accepted client gets handlers that decode frames with the same plugin the
            // sender uses, and queue every real-time report for the test.
            var platform = new ForwardServer
            {
                OnAccepted = cli =>
                {
                    cli.Receiver.ParsePackegHandler = (bytes, conn) =>
                    {
                        var bs = bytes.Decape();
                        int offset = 0;
                        return plugin.GetParse(plugin.GetConvertKey(bs)).Decompose(bs, ref offset);
                    };
                    cli.Receiver.ProtocolReceivedHandler = (p, conn) =>
                    {
                        if (p is CarRealTimeReport report) { reports.Add(report); }
                    };
                }
            };
            // Binding to port 0 makes the system pick a free port. The port is read, released and
            // reused for the platform; another process could take it in between.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            platform.Start(port);

            // Keeps the shipped credentials and protocol but points at the loopback port where the
            // test platform listens.
            var target = new Accessinformation { ACCESSUSER = shipped.ACCESSUSER, ACCESSUSERPASSWD = shipped.ACCESSUSERPASSWD, ACCESSTYPE = 0, HOSTNAME = "127.0.0.1", HOSTPORT = port, PROTOCOLID = shipped.PROTOCOLID };
            // Plugins are keyed by PROTOCOLMODE, the plugin file name stored in the configuration.
            var process = enter.Create0x00(target, conf, new Dictionary<string, IForwardProtocolPlugin> { { conf.PROTOCOLMODE, plugin } });
            try
            {
                // The test reads the access answer at the UDP endpoint passed to ManualPlush as
                // Point.
                using (var answers = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                using (var handler = new Socket(SocketType.Dgram, ProtocolType.Udp))
                {
                    // Five units are expected below, so this MD5 must be one of the mapped ones in
                    // the configuration.
                    var rec = Record("202cb962ac59075b964b07152d234b70");
                    enter.ManualPlush(new TorsaLinProtocolAppendInfo { Protocol = rec, Handler = handler, Point = answers.Client.LocalEndPoint });

                    // Waits up to 10 s for the platform to decode a report.
                    Assert.True(reports.TryTake(out var received, 10000));
                    Assert.Equal(rec.Vin, received.Vin);
                    Assert.Equal(5, received.RealUnit.Count);
                    // 接入应答：16 字节
                    answers.Client.ReceiveTimeout = 5000;
                    IPEndPoint from = null;
                    Assert.Equal(16, answers.Receive(ref from).Length);
                }
            }
            finally
            {
                // Removes the target connection, keyed by its endpoint string, and stops the
                // access side. Other tests on the same singletons then don't find this connection
                // still open.
                TargetManager.Instance.ConnectionDictionary.TryRemove(new IPEndPoint(IPAddress.Loopback, port).ToString(), out var conn);
                process.Parses.TargetNodeSend.TargetConn.Close();
                enter.TorsalinAccess.Stop();
            }
        }
    }
}
