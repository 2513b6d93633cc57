/*
 * Holds the server's settings as one serializable object. The constructor fills in defaults for
 * ports, timing periods, frame length, channel count, buffer size and the HTTP URL. Field
 * initializers do the same for the log group address, its port and InitTerminal. A serializer that
 * builds the object through its parameterless constructor, as XmlSerializer does, leaves any
 * missing setting at these defaults. IpAddress, ConnectionString, HistoryBufferRefresh, the
 * short-message credentials and the TCP and WebSocket log ports have no default and start as null
 * or 0.
 */
using System;
using System.Xml.Serialization;

namespace TorsaLin.Utilities
{
    [Serializable]
    public class OptionConfig
    {
        public OptionConfig()
        {
            this.IpAddress = null;
            // Port is an array, so several ports can be configured; the default holds one.
            this.Port = new int[] { 60001 };
            this.Interval = 5;
            this.Reissued = 5;
            this.Activity = 30;
            // FrameLength is a ushort, so any value must stay within 0 to 65535.
            this.FrameLength = 950;
            this.Channel = 50;
            this.CachedRefresh = 300;
            this.RealBufferRefresh = 5;//写入数据库时间
            this.CPort = 4530;
            this.Fport = 60000;
            this.Simulate = 500;
            this.HttpUrl = "http://localhost:8080/";
            this.TCPPort = 60016;
            this.TCReceiveBuffSize = 8192;
        }
        /// <summary>
        /// 验证码下发延时提前时间（国标，毫秒）
        /// </summary>
        public int Simulate { get; set; }

        /// <summary>
        /// 前置机终端服务端口
        /// 
        /// </summary>
        public int Fport { get; set; }

        /// <summary>
        /// 前置机终端服务的IP
        /// </summary>
        public string[] IpAddress { get; set; }

        /// <summary>
        /// 前置机终端服务端口
        /// </summary>
        public int[] Port { get; set; }

        /// <summary>
        /// 终端心跳包周期<单位：秒>
        /// </summary>
        public int Activity { get; set; }

        /// <summary>
        /// 最大重发次数
        /// </summary>
        public int Reissued { get; set; }

        /// <summary>
        /// 下发消息检查周期<单位：秒>
        /// </summary>
        public int Interval { get; set; }

        /// <summary>
        /// 用于内存缓存数据库数据时间
        /// </summary>
        public int CachedRefresh { get; set; }

        /// <summary>
        /// 实时数据，写入数据库时间
        /// </summary>
        public int RealBufferRefresh { get; set; }

        /// <summary>
        /// 历史数据，写入数据库时间
        /// </summary>
        public int HistoryBufferRefresh { get; set; }

        /// <summary>
        /// 可处理的最大报文长度
        /// </summary>
        public ushort FrameLength { get; set; }

        /// <summary>
        /// 前置机最大支持通道数
        /// </summary>
        public int Channel { get; set; }

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// 存在大量数据报文，UDP通道服务侦听端口
        /// </summary>
        public int CPort { get; set; }

        /// <summary>
        /// 支持Http升级固件和配置
        /// </summary>
        public string HttpUrl { get; set; }

        public int TCReceiveBuffSize { get; set; }
        public int TCPPort { get; set; }
        /// <summary>
        /// 发送日志信息的 UDP 广播组端口
        /// </summary>
        public int LogUdpGroupPort { get { return logUdpGroupPort; } set { logUdpGroupPort = value; } }
        /// <summary>
        /// Field initializers run before the constructor body, so this default applies to every
        /// instance alongside the constructor's values.
        /// </summary>
        private int logUdpGroupPort = 22222;

        /// <summary>
        /// 发送日志信息的 UDP 广播组 IP
        /// </summary>
        public string LogUdpGroupIp { get { return logUdpGroupIP; } set { logUdpGroupIP = value; } }
        private string logUdpGroupIP = "239.239.239.239";

        /// <summary>
        /// No default: both stay null until configured.
        /// </summary>
        public string ShortMessageID { get; set; }
        public string ShortMessagePwd { get; set; }

        public int TcpLogPort { get; set; }

        public int WebSocketLogPort { get; set; }

        public int InitTerminal { get { return initTerminal; } set { initTerminal = value; } }
        private int initTerminal = 1;
    }
}
