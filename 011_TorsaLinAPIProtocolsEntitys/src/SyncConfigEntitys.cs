/*
 * Sync point configuration: the item a node sends about itself and the request for it. Each
 * constructor sets its message sequence.
 */
using System;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys
{
    /// <summary>
    /// 数据同步配置项 MSGSEQ=0xA000
    /// </summary>
    [Serializable]
    public class SyncConfigEntity : BaseTcpProtocolEntity
    {
        public SyncConfigEntity()
        {
            this.MSGSEQ = 0xA000;
        }

        /// <summary>
        /// 服务标签
        /// </summary>
        public string TagName { get; set; }

        public ushort Port { get; set; }

        /// <summary>
        /// IP, 报文中占15个字节
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// 连接配置类型
        /// </summary>
        public byte SyncPointType { get; set; }

        /// <summary>
        /// 配置备注
        /// </summary>
        public string Remark { get; set; }
    }

    /// <summary>
    /// 请求数据同步配置数据 MSGSEQ=0xAA00
    /// </summary>
    [Serializable]
    public class SyncConfigRequestEntity : BaseTcpProtocolEntity
    {
        public SyncConfigRequestEntity()
        {
            this.MSGSEQ = 0xAA00;
        }

        public string TagName { get; set; }
    }
}
