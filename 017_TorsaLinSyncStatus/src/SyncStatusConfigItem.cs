/*
 * Describes one sync point in the serializable item list: its tag name, listening IP and port,
 * remark, and point type, which defaults to SyncPointType.None. SyncStatusConfigManager matches
 * entries by tag name, and by IP and port.
 */
using System;


namespace TorsaLin.SyncStatus
{
    /// <summary>
    /// 反向通讯程序集配置信息
    /// </summary>
    [Serializable]
    public class SyncStatusConfigItem
    {

        /// <summary>
        /// 标记名称
        /// </summary>
        public string TagName { get; set; }

        /// <summary>
        /// 本机的监听端口
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 本机的IP
        /// </summary>
        public string IP { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }


        /// <summary>
        /// 同步点类型
        /// </summary>
        public SyncPointType SyncPointType
        {
            set
            {
                syncPointType = value;
            }
            get
            {
                return syncPointType;
            }

        }

        /// <summary>
        /// 同步点类型-构造
        /// </summary>
        SyncPointType syncPointType = TorsaLin.SyncStatus.SyncPointType.None;

        /// <summary>
        /// A null or empty TagName prints as empty text. A null IP also prints as empty, because
        /// string.Format writes null arguments as empty text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("TagName:{0}, SyncPointType:{1},IP:{2},Port:{3}",
                         string.IsNullOrEmpty(TagName) ? string.Empty : TagName,
                         syncPointType,
                         IP,
                         Port);
        }
    }


    
}
