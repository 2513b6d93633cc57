/*
 * Holds process-wide settings for the local sync point and the shared list of every point's entry.
 * LoadConfig must run first. It opens IniFiles/TorsaLin.SyncStatus.config, reads the tag name,
 * point type, port range, port and remarks from appSettings, and picks a free port when none is
 * set. It then loads or creates the item list file and registers this point in it. Property
 * setters write changed values back to existing appSettings keys through UdpateKey, and Save
 * persists both the configuration and the serialized list. ContainsKey, UpdateConfigItems and Save
 * lock the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.IO;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using System.Net;
using TorsaLin.Utilities;

namespace TorsaLin.SyncStatus
{
    /// <summary>
    /// 程序配置管理类
    /// </summary>
    /// <remarks>本类管理当前程序的全局参数配置，包括网络ip和端口的管理，配置文件的管理等。</remarks>
    public class SyncStatusConfigManager
    {
        /// <summary>
        /// Created eagerly, once per process.
        /// </summary>
        private static readonly SyncStatusConfigManager instance = new SyncStatusConfigManager();
        /// <summary>
        /// 获取当前配置管理的实例
        /// </summary>
        public static SyncStatusConfigManager Instance
        {
            get
            {
                return instance;
            }
        }


        /// <summary>
        /// 序列化反序列化
        /// </summary>
        protected XmlSerializer XmlSerialize = null;

        private SyncStatusConfigManager()
        {
            // Field initializers run before the constructor body, so configItems already exists
            // here and the serializer is built for List<SyncStatusConfigItem>.
            XmlSerialize = new XmlSerializer(configItems.GetType());
        }

        /// <summary>
        /// Cached local IPv4 address; see IP.
        /// </summary>
        System.Net.IPAddress _localIP = null;

        /// <summary>
        /// 标记名称
        /// </summary>
        private string _LocalPointTagName = string.Empty;

        /// <summary>
        /// 备注信息
        /// </summary>
        private string remarks = string.Empty;

        int port = 0;

        /// <summary>
        /// Port range text read by SetPort: either a single number or a start and an end split on
        /// '-'.
        /// </summary>
        string portRange = string.Empty;

        SyncPointType localPointType = SyncPointType.None;

        /// <summary>
        /// 当前配置文件的完全路径
        /// </summary>
        protected string ConfigItemsFileFullPath = string.Empty;

        /// <summary>
        /// 可用端口范围
        /// </summary>
        public string PortRange
        {
            get
            {
                return portRange;
            }
            protected set
            {
                portRange = value;
            }
        }

        /// <summary>
        /// Exe配置对象(外部exe程序此对象将为null)
        /// </summary>
        protected Configuration ConfigurationObject { get; set; }



        /// <summary>
        /// 标记名称
        /// </summary>
        public string LocalPointTagName
        {
            get
            {
                return _LocalPointTagName;
            }
            protected set
            {

                // A changed tag name is written to the TagName key only when a configuration is
                // open; UdpateKey ignores keys that are absent.
                if (_LocalPointTagName != value)
                {
                    _LocalPointTagName = value;
                    if (ConfigurationObject != null)//exe程序
                    {
                        string key = "TagName";
                        UdpateKey(key, value);
                    }
                }
            }
        }


          /// <summary>
        /// 备注信息
        /// </summary>
        public string Remarks
        {
            get
            {
                return remarks;
            }
            set
            {
                // Null or empty values are ignored, so this setter cannot clear the remarks.
                if (!string.IsNullOrEmpty(value) && remarks != value)
                {
                    remarks = value;

                    if (ConfigurationObject != null)//exe程序
                    {
                        string key = "Remarks";
                        UdpateKey(key,value);
                    }
                }
            }

        }




          /// <summary>
        /// 本机IP地址
        /// </summary>
        /// <remarks></remarks>
        public System.Net.IPAddress IP
        {
            get
            {
                // Resolved on first read to the first IPv4 address of the host name. If there is
                // none, the result stays null and the lookup is repeated on the next read.
                if (_localIP == null)
                {
                    _localIP = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(p => p.AddressFamily ==System.Net.Sockets.AddressFamily.InterNetwork);
                }

                return _localIP;
            }
        }


        /// <summary>
        /// 本机监听端口
        /// </summary>
        public int Port
        {
            get
            {
                return port;
            }
            protected set
            {
                // A changed port is written back under the key TcpPort.
                if (port != value)
                {
                    port = value;
                    if (ConfigurationObject != null)//exe程序
                    {
                        string key = "TcpPort";
                        UdpateKey(key, value + string.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// 本程序的点类型
        /// </summary>
        public SyncPointType LocalPointType
        {
            get
            {
                return localPointType;
            }
            set
            {
                if (localPointType != value)
                {
                    localPointType = value;
                    if (ConfigurationObject != null)//exe程序
                    {
                        string key = "SyncPointType";
                        UdpateKey(key, value.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 站点信息集合
        /// </summary>
        /// <remarks></remarks>
        List<SyncStatusConfigItem> configItems = new List<SyncStatusConfigItem>();
        /// <summary>
        /// 站点信息集合
        /// </summary>
        /// <remarks></remarks>
        public List<SyncStatusConfigItem> ConfigItems
        {
            get
            {
                return configItems;
            }
            protected set
            {
                configItems = value;
            }
        }

        /// <summary>
        ///保存当前配置
        /// </summary>
        public void Save()
        {
            //Full: 无修改时 Mono 的 Save() 会把配置写成空的 <configuration />
            ConfigurationObject.Save(ConfigurationSaveMode.Full);
            // Requires LoadConfig to have run, since ConfigurationObject is used above. The list
            // is serialized under its lock and written only when an item file path has been set.
            System.IO.StringWriter writer = new System.IO.StringWriter();
            lock (configItems)
            {
                XmlSerialize.Serialize(writer, ConfigItems);
            }
            if (!string.IsNullOrEmpty(ConfigItemsFileFullPath))
            {
                System.IO.File.WriteAllText(ConfigItemsFileFullPath, writer.ToString());
            }
            writer.Close();
            writer.Dispose();
        }


        /// <summary>
        /// 更新配置文件
        /// </summary>
        public void UdpateKey(string key, string value)
        {

            // Only keys that already exist are changed; a missing key is not added. The file is
            // saved only when the value actually differs.
            if (ConfigurationObject.AppSettings.Settings.AllKeys.Contains(key))
            {
                if (ConfigurationObject.AppSettings.Settings[key].Value != value)
                {
                    ConfigurationObject.AppSettings.Settings[key].Value = value;
                    ConfigurationObject.Save();
                }
            }
        }

        /// <summary>
        /// 检测配置信息中是否存在
        /// </summary>
        /// <param name="TagName">线程标记</param>
        /// <returns></returns>
        public bool ContainsKey(string TagName)
        {
            bool restult = false;

            // A null or empty tag returns false. Otherwise tags are compared after trimming both
            // sides.
            if (!string.IsNullOrEmpty(TagName))
            {
                lock (configItems)
                {
                    restult = configItems.Where(p => p.TagName.Trim() == TagName.Trim()).Count() > 0;
                }
            }
            return restult;
        }

        /// <summary>
        /// 加载当前程序集的配置信息
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public void LoadConfig()
        {
            string exeName = "IniFiles/TorsaLin.SyncStatus.config";

            string configFullPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, exeName);

            // Example: .../IniFiles/TorsaLin.SyncStatus.config becomes
            // .../IniFiles/TorsaLin.SyncStatus. OpenExeConfiguration takes an executable path and
            // opens that path plus .config, so the stripped path is what gets passed to it.
            string configTempFullPath = configFullPath.Replace(exeName, "IniFiles/TorsaLin.SyncStatus");

            // An empty file is created so that a file exists at the path handed to
            // OpenExeConfiguration.
            if (!File.Exists(configTempFullPath))
            {
                File.WriteAllText(configTempFullPath, string.Empty);
            }

            ConfigurationObject = ConfigurationManager.OpenExeConfiguration(configTempFullPath);



            if (File.Exists(configTempFullPath))
            {
                try
                {
                    // The placeholder is removed once the configuration is open. An IOException
                    // while deleting is ignored and the file stays.
                    File.Delete(configTempFullPath);
                }
                catch (System.IO.IOException)
                {

                }
            }

            // Each setting is read only if its key exists. Assigning through the setters does not
            // rewrite the file, because UdpateKey finds the same value already stored.
            if (ConfigurationObject.AppSettings.Settings.AllKeys.Contains("TagName"))
            {
                this.LocalPointTagName = ConfigurationObject.AppSettings.Settings["TagName"].Value;


            }


            if (ConfigurationObject.AppSettings.Settings.AllKeys.Contains("SyncPointType"))
            {
                // Enum.Parse throws on text it cannot parse as a SyncPointType.
                this.LocalPointType = (SyncPointType)Enum.Parse(typeof(SyncPointType), ConfigurationObject.AppSettings.Settings["SyncPointType"].Value);
            }


            if (ConfigurationObject.AppSettings.Settings.AllKeys.Contains("PortRange"))
            {
                PortRange = ConfigurationObject.AppSettings.Settings["PortRange"].Value;


            }

            if (ConfigurationObject.AppSettings.Settings.AllKeys.Contains("TcpPort"))
            {

                // Parsed straight into the field, bypassing the Port setter. Text that is not a
                // number leaves port at 0, which starts the port search below.
                int.TryParse(ConfigurationObject.AppSettings.Settings["TcpPort"].Value, out port);

            }


            if (ConfigurationObject.AppSettings.Settings.AllKeys.Contains("Remarks"))
            {
                Remarks = ConfigurationObject.AppSettings.Settings["Remarks"].Value;
            }


            // A tag name of "null", in any case, is replaced with the point type, a space and
            // HardwareInfo.CPUID, for example "None " followed by the CPU id. The new name is
            // written back through the setter.
            if (this.LocalPointTagName.ToLower() == "null")
            {
                LocalPointTagName = LocalPointType + " " + HardwareInfo.CPUID;
            }


            if (port < 1)
            {
                // The item list file has not been read yet at this point, so only the ports
                // already in ConfigItems and those found by PortInUse are avoided.
                SetPort(ConfigItems.Select(p => p.Port).ToList());
            }


            if (ConfigurationObject.AppSettings.Settings.AllKeys.Contains("ConfigItemsFilePath"))
            {
                // The item list path is relative to the directory that holds the configuration
                // file.
                ConfigItemsFileFullPath = Path.GetDirectoryName(configFullPath) + "/" + ConfigurationObject.AppSettings.Settings["ConfigItemsFilePath"].Value;

                var configitem = new SyncStatusConfigItem()
                {
                    IP = IP.ToString(),
                    Port = this.Port,
                    Remark = string.Empty,
                    TagName = this.LocalPointTagName,
                    SyncPointType = this.LocalPointType
                };

                if (File.Exists(ConfigItemsFileFullPath))
                {
                    ConfigItems = (List<SyncStatusConfigItem>)XmlSerialize.Deserialize(new System.IO.StringReader(File.ReadAllText(ConfigItemsFileFullPath)));

                    // The local entry is added only when no loaded entry already carries this tag
                    // name; an existing entry is left unchanged.
                    if (ConfigItems.Where(p => p.TagName == LocalPointTagName).Count() <= 0)
                    {
                        var this_ips = ConfigItems.Where(p => p.IP == configitem.IP);
                        if (this_ips.Count() > 0)
                        {
                            // If another entry on the same IP already uses this port, a port
                            // unused by those entries is taken from PortRange. If none is free,
                            // the entry keeps the old port.
                            if (this_ips.Select(p => p.Port).Contains(configitem.Port))
                            {
                                //端口号已被使用

                                SetPort(this_ips.Select(p => p.Port).ToList());
                                configitem.Port = this.Port;
                            }
                        }

                        if (ConfigItems.Where(p => p.TagName == configitem.TagName).Count() > 0)
                        {
                            LocalPointTagName = configitem.TagName = (LocalPointTagName + " " + DateTime.Now.Millisecond);
                        }

                        ConfigItems.Add(configitem);
                        // Save rewrites both the configuration and the item list file.
                        this.Save();

                    }

                }
                else
                {
                    // When there is no item file yet, the list holds just this entry and Save
                    // creates the file.
                    ConfigItems.Add(configitem);
                    this.Save();
                }
            }
        }

        /// <summary>
        /// Picks the first port in PortRange that is neither listening on this machine nor in
        /// usedPorts. The end is excluded: "9000-9003" tries 9000, 9001 and 9002, a single "9000"
        /// gives end 9001 and tries only 9000, and an empty range tries only 0. If no port
        /// qualifies, Port keeps its value. An end below the start makes Enumerable.Range throw.
        /// </summary>
        protected void SetPort(List<int> usedPorts)
        {
            int start = 0;
            int.TryParse(PortRange.Split('-')[0], out start);

            int end = start + 1;
            if (PortRange.Split('-').Length > 1)
            {
                int.TryParse(PortRange.Split('-')[1], out end);
            }

            foreach (int port in Enumerable.Range(start, end - start))
            {
                if (!PortInUse(port) && !usedPorts.Contains(port))
                {
                    // Assigning through the setter also writes TcpPort back to the configuration.
                    Port = port;
                    break;
                }
            }

        }

        /// <summary>
        /// 表示这个端口是否已经被当前系统占用
        /// </summary>
        /// <param name="port">端口号 0-65535</param>
        /// <returns>是否已经被占用</returns>
        public bool PortInUse(int port)
        {
            bool inUse = false;

            // Checks TCP and UDP listeners on every local address, not just the configured IP.
            IPGlobalProperties ipProperties = IPGlobalProperties.GetIPGlobalProperties();
            List<IPEndPoint> ipEndPoints = ipProperties.GetActiveTcpListeners().ToList();
            ipEndPoints.AddRange(ipProperties.GetActiveUdpListeners());

            foreach (IPEndPoint endPoint in ipEndPoints)
            {
                if (endPoint.Port == port)
                {
                    inUse = true;
                    break;
                }
            }

            return inUse;
        }

        /// <summary>
        /// 添加或更新配置项
        /// </summary>
        /// <param name="configitem"></param>
        public void UpdateConfigItems(SyncStatusConfigItem configitem)
        {
            IEnumerable<SyncStatusConfigItem> items;

            lock (configItems)
            {
                // Entries are matched by trimmed tag name, and the query is enumerated inside the
                // lock.
                items = configItems.Where(p => p.TagName.Trim() == configitem.TagName.Trim());
                if (items.Count() < 1)
                {
                    configItems.Add(configitem);
                }
                else
                {
                    // Existing entries are updated only when IP or port differs. A new remark
                    // alone does not trigger an update, and an empty remark keeps the old one.
                    foreach (var item in items.Where(p=> p.IP !=  configitem.IP || p.Port != configitem.Port))
                    {
                        item.IP = configitem.IP;
                        item.Port = configitem.Port;
                        item.Remark = string.IsNullOrEmpty(configitem.Remark) ? item.Remark : configitem.Remark;
                    }
                }
            }




            // An IOException from saving is ignored, so the in-memory change stays even if the
            // file is not written.
            try
            {
                Save();
            }
            catch (System.IO.IOException)
            {
            }

        }
    }
}
