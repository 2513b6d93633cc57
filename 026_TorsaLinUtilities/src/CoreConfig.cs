/*
 * Holds the service's settings: fixed identity constants plus values read once from an
 * options.conf file. Create hands out a shared instance, and its first call runs the constructor.
 * The constructor sets defaults for the terminal count, pool size and debug flag, picks the
 * IniFiles folder, then calls LoadOption so that values from the file replace those defaults.
 * LoadOption reads the file line by line, skips '#' comments and tests each line against an
 * ordered chain of keyword patterns, storing the first match into OptionConfig or
 * MaxTerminalCount. GetIpAddress supplies the address list when listen-ip is set to any.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using torsaLin.Logs;

namespace TorsaLin.Utilities
{
    public class CoreConfig
    {
        /// <summary>
        /// Because these are const, their values are copied into every assembly that references
        /// them, so changing one means rebuilding those assemblies as well.
        /// </summary>
        public const string VERSION = "0.4.0.0";    //软件的版本号
        /*产品类型，产品ID*/
        public const string ProductID="";
        /*服务名称（注意修改）*/
        public const string SERVICENAME = "torsaLinForward";
        /*服务显示名称（注意修改）*/
        public const string SERVICEDISPLAY = "汽车数据采集交互系统 - 数据转发平台 V" + VERSION;
        /*服务描述（注意修改）*/
        public const string SERVICEDESCRIPTION = "示例电子技术有限公司汽车数据采集交互系统 - 数据转发平台，网址：http://www.vendor.example,电话：000-00000000";
        /*服务产品名称（注意修改）*/
        public const string PRODUCT = "汽车数据采集交互系统";
        /*发布公司名称（注意修改）*/
        public const string COMPANY = "示例电子技术有限公司";
        /*服务版权（注意修改）*/
        public const string COPYRIGHT = "vendor.example Inc.";

        /// <summary>
        /// Backing field for the shared instance; it stays null until the first Create call.
        /// </summary>
        private static CoreConfig _instance;
        /// <summary>
        /// Creates the instance on first use, and every later call returns that same object, so
        /// through this path options.conf is read only once and later edits to the file take effect
        /// only in a new instance.
        /// </summary>
        public static CoreConfig Create()
        {
            return _instance ?? (_instance = new CoreConfig());
        }

        /// <summary>
        /// Folder that holds options.conf, ending in a backslash so LoadOption can append the file
        /// name directly; being readonly, it can only be assigned in the constructor.
        /// </summary>
        private readonly string _confPath = string.Empty;

        /// <summary>
        /// Defaults are assigned before LoadOption runs, so a value found in the file replaces them
        /// and a key absent from the file leaves its default; reversing this order would let the
        /// defaults overwrite the loaded values.
        /// </summary>
        public CoreConfig() 
        {
            MaxTerminalCount = 5000;
            TcpPoolSize = 100;
            IsDebug = false;
            if (_confPath == string.Empty)
            {
                // An interactive process uses its current directory; otherwise, as when hosted as
                // a Windows service, the current directory need not be the program folder, so the
                // application base directory is used instead.
                if (Environment.UserInteractive)
                    _confPath = Environment.CurrentDirectory + @"\IniFiles\";
                else
                    _confPath = AppDomain.CurrentDomain.BaseDirectory + @"\IniFiles\";
            }
            // If options.conf is missing, construction still completes and only an error is
            // logged.
            LoadOption();
        }

        /// <summary>
        ///  获取系统可处理的最大终端数量
        /// </summary>
        public int MaxTerminalCount { get;  set; }

        /// <summary>
        /// 获取TCPSocketAsyncEventArgs缓冲的数量
        /// </summary>
        public int TcpPoolSize { get; set; }

        /// <summary>
        /// 配置文件读取对象
        /// </summary>
        public OptionConfig OptionConfig { get; set; }
        /// <summary>
        /// 是否开启DEBUG模式
        /// </summary>
        public bool IsDebug { get; set; }

        /// <summary>
        /// 加载配置文件参数
        /// </summary>
        private void LoadOption()
        {
            string optionPath = _confPath + "options.conf";
            // Missing file: the method returns before OptionConfig is created, so OptionConfig
            // stays null and MaxTerminalCount keeps its constructor default.
            if (!System.IO.File.Exists(optionPath))
            {
                LogProvider.Create().Write(EventType.ERROR, "options.conf 不存在，请检查配置文件");
                return;
            }
            using (System.IO.FileStream fs = System.IO.File.OpenRead(optionPath))
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(fs))
                {
                    // A new OptionConfig is made on each load, so a key missing from the file
                    // keeps whatever value OptionConfig's own construction gives it.
                    this.OptionConfig = new OptionConfig();
                    // Each line is tested against the branches below in order and only the first
                    // matching branch applies; a line matching none is ignored, and a key that
                    // appears twice ends with the later value because each match overwrites the
                    // property.
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        if (line == null)
                            break;
                        if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*#", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            continue;           //以#开始的为注释
                        // The pattern only checks that the keyword is followed by a dotted address
                        // or the word any; the rest of the value is parsed below.
                        if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*listen-ip\s+((\d+\.\d+\.\d+\.\d+):?|(any))", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            List<string> lstIpAddress = new List<string>();
                            string ipStr = System.Text.RegularExpressions.Regex.Replace(line, @"^\s*listen-ip\s+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            if (System.Text.RegularExpressions.Regex.IsMatch(ipStr, @"\s*any\s*", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                lstIpAddress.Clear();
                                lstIpAddress.AddRange(GetIpAddress());
                            }
                            else
                            {
                                lstIpAddress.Clear();
                                // Otherwise the value is split on semicolons, each piece trimmed,
                                // and only pieces made of four dot-separated digit groups are
                                // kept; two addresses and a stray word keep just the two
                                // addresses, and if no piece qualifies IpAddress becomes an empty
                                // array.
                                var ips = ipStr.Split(';');
                                lstIpAddress.AddRange(from t in ips
                                                      where System.Text.RegularExpressions.Regex.IsMatch(t.Trim(), @"^\d+\.\d+\.\d+\.\d+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                                                      select t.Trim());
                            }
                            // The array replaces any list stored by an earlier listen-ip line.
                            this.OptionConfig.IpAddress = lstIpAddress.ToArray();
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*port\s+(\d+\,?)+\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            // port takes a comma-separated list; the keyword and trailing
                            // whitespace are removed, so 'port 8080,8081 ' leaves '8080,8081' and
                            // yields two ports.
                            string portStr = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*port\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            // RemoveEmptyEntries drops the empty piece that a trailing comma would
                            // create, so 'port 8080,' gives a single port.
                            var ports = portStr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            var port = new int[ports.Length];
                            for (int i = 0; i < ports.Length; i++)
                            {
                                // A piece too large for int fails TryParse and leaves 0 in that
                                // slot rather than stopping the load.
                                int.TryParse(ports[i], out port[i]);
                            }

                            this.OptionConfig.Port = port;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*GroupPort\s+\d+\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string portStr = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*GroupPort\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int port;
                            int.TryParse(portStr, out port);
                            // A number beyond int range fails TryParse and is stored as 0, as with
                            // the other single-number keys below except InitTerminal.
                            this.OptionConfig.LogUdpGroupPort = port;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*UdpGroupIP\s+((\d+\.\d+\.\d+\.\d+):?)", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            // Only the keyword is removed, so the stored value keeps any trailing
                            // whitespace; the pattern checks only that the value starts with a
                            // dotted address.
                            string portStr = System.Text.RegularExpressions.Regex.Replace(line, @"^\s*UdpGroupIP\s+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            this.OptionConfig.LogUdpGroupIp = portStr;
                        }
                        else if (line.StartsWith("shortMessageID"))
                        {
                            // Unlike the regex branches, this key is found with a case-sensitive
                            // StartsWith, so it must start in the first column with exact case;
                            // the Replace then strips the keyword and trailing whitespace and
                            // keeps the rest as free text.
                            string shortMessageID = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*shortMessageID\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            this.OptionConfig.ShortMessageID = shortMessageID;
                        }
                        else if (line.StartsWith("shortMessagePwd"))
                        {
                            // Matched the same way as shortMessageID; the two keys differ after
                            // 'shortMessage', so neither branch takes the other's line.
                            string shortMessagePwd = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*shortMessagePwd\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            this.OptionConfig.ShortMessagePwd = shortMessagePwd;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*x-tcpport\s+\d+\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string portStr = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*x-tcpport\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int port;
                            int.TryParse(portStr, out port);
                            this.OptionConfig.TCPPort = port;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*tcp-ReceiveBuffSize\s+\d+\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string peopCountStr = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*tcp-ReceiveBuffSize\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int receiveBuffSize;
                            int.TryParse(peopCountStr, out receiveBuffSize);
                            this.OptionConfig.TCReceiveBuffSize = receiveBuffSize;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*Terminal-MaxTerminalCount\s+\d+\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string maxTerminalCount = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*Terminal-MaxTerminalCount\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int maxTMCount;
                            int.TryParse(maxTerminalCount, out maxTMCount);
                            // This key writes the instance's MaxTerminalCount rather than a member
                            // of OptionConfig, replacing the constructor's default of 5000; a
                            // number too large for int replaces it with 0.
                            this.MaxTerminalCount = maxTMCount;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*WebSocketLog-port\s+\d+\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string portStr = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*WebSocketLog-port\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int port;
                            int.TryParse(portStr, out port);
                            this.OptionConfig.WebSocketLogPort = port;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*TcpLog-port\s+\d+\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string portStr = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*TcpLog-port\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int port;
                            int.TryParse(portStr, out port);
                            this.OptionConfig.TcpLogPort = port;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*InitTerminal\s+\d+\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string portStr = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*InitTerminal\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int port;
                            // InitTerminal is assigned only on a successful parse, so an
                            // out-of-range number leaves its previous value instead of storing 0.
                            if (int.TryParse(portStr, out port))
                            {
                                this.OptionConfig.InitTerminal = port;
                            }
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*c-port\s+\d+\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string portStr = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*c-port\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int port;
                            int.TryParse(portStr, out port);

                            this.OptionConfig.CPort = port;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*f-port\s+\d+\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string portStr = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*f-port\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int port;
                            int.TryParse(portStr, out port);
                            this.OptionConfig.Fport = port;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*httpurl\s+http:\/\/\S+:?\/$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string methodUrl = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*httpurl\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            this.OptionConfig.HttpUrl = methodUrl;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"\s*Refresh\s+\d+\s+\d+\s+\d+\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            // Refresh takes three numbers in a fixed order; 'Refresh 5 10 60'
                            // gives CachedRefresh 5, RealBufferRefresh 10 and HistoryBufferRefresh
                            // 60.
                            string timerStr = System.Text.RegularExpressions.Regex.Replace(line, @"(\s*Refresh\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Trim();
                            System.Text.RegularExpressions.MatchCollection mc = System.Text.RegularExpressions.Regex.Matches(timerStr, @"\d+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            // The line is skipped unless exactly three digit runs remain after the
                            // keyword is removed.
                            if (mc.Count == 3)
                            {
                                // int.Parse is used here, so a number beyond int range throws
                                // OverflowException, which propagates out of LoadOption and the
                                // constructor.
                                this.OptionConfig.CachedRefresh = int.Parse(mc[0].Value);
                                this.OptionConfig.RealBufferRefresh = int.Parse(mc[1].Value);
                                this.OptionConfig.HistoryBufferRefresh = int.Parse(mc[2].Value);
                            }
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"\s*activity\s+\d+\s*", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            // From here on the patterns have no ^ anchor, so the keyword may
                            // appear anywhere in the line, and only lines that matched no earlier
                            // branch reach them. The Replace removes the keyword and its
                            // surrounding whitespace, and TryParse accepts the whitespace left
                            // after the number.
                            string activityStr = System.Text.RegularExpressions.Regex.Replace(line, @"\s*activity\s+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int duration;
                            int.TryParse(activityStr, out duration);
                            this.OptionConfig.Activity = duration;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"\s*reissued\s+\d+\s*", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string communicateCountStr = System.Text.RegularExpressions.Regex.Replace(line, @"\s*reissued\s+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int communicateCount;
                            int.TryParse(communicateCountStr, out communicateCount);
                            // A value that fails to parse stores 0, and interval below is stored
                            // in Interval the same way.
                            this.OptionConfig.Reissued = communicateCount;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"\s*interval\s+\d+\s*", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string reSendIntervalStr = System.Text.RegularExpressions.Regex.Replace(line, @"\s*interval\s+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int reSendInterval;
                            int.TryParse(reSendIntervalStr, out reSendInterval);
                            this.OptionConfig.Interval = reSendInterval;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"\s*channel\s+\d+\s*", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string channelStr = System.Text.RegularExpressions.Regex.Replace(line, @"\s*channel\s+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int channel;
                            int.TryParse(channelStr, out channel);
                            // Values above 1000 are not stored: Channel becomes 255 and a warning
                            // is logged, so channel 2000 ends as 255 while channel 1000 is kept as
                            // given.
                            if (channel > 1000)
                            {
                                this.OptionConfig.Channel = 255;
                                LogProvider.Create().Write(EventType.WARNING, string.Format("{0},通道数超过最大允许范围,设置为最在默认值{1}", 1002, this.OptionConfig.Channel));
                            }
                            else this.OptionConfig.Channel = channel;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"\s*framelength\s+\d+\s*", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string frameLengthStr = System.Text.RegularExpressions.Regex.Replace(line, @"\s*framelength\s+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            ushort mFrameLength;
                            // FrameLength is a ushort, so 0 to 65535 are kept, and anything larger
                            // fails TryParse and stores 0.
                            ushort.TryParse(frameLengthStr, out mFrameLength);
                            this.OptionConfig.FrameLength = mFrameLength;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"\s*Simulate\s+\d+\s*", System.Text.RegularExpressions.RegexOptions.IgnoreCase))   //仿真与现场环境切换
                        {
                            string simulateStr = System.Text.RegularExpressions.Regex.Replace(line, @"\s*Simulate\s+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            int simulate;
                            int.TryParse(simulateStr, out simulate);
                            this.OptionConfig.Simulate = simulate;
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(line,
                                                                               @"^\s*db\s+[\S\s]+$",
                                                                               System.Text.RegularExpressions.RegexOptions
                                                                                     .IgnoreCase))
                        {
                            // The rest of the line, minus the keyword and trailing whitespace, is
                            // the connection string, so its inner spaces and semicolons are kept.
                            // This branch is tested last, so a line that also matches an earlier
                            // unanchored keyword followed by a number, such as interval, goes to
                            // that branch instead.
                            string connectionStr = System.Text.RegularExpressions.Regex.Replace(line, @"(^\s*db\s+)|(\s*$)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            this.OptionConfig.ConnectionString = connectionStr;
                        }
                    }

                    sr.Close();
                }
                fs.Close();
            }
        }

        /// <summary>
        /// 获取服务器所有IP
        /// </summary>
        /// <returns>IP地址列表</returns>
        public string[] GetIpAddress()
        {
            // Resolves this machine's host name through DNS and takes the resulting address list.
            IPHostEntry ipHostEntry = Dns.GetHostEntry(Dns.GetHostName());
            IPAddress[] addArray = ipHostEntry.AddressList;
            List<string> ips = new List<string>() { "0.0.0.0" };
            // Only IPv4 entries are added; IPv6 addresses are filtered out by address family.
            ips.AddRange(from address in addArray where address.AddressFamily == AddressFamily.InterNetwork select address.ToString());
            return ips.ToArray();
        }
    }
}
