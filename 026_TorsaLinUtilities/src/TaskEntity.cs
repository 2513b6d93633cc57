using System;
using System.Collections.Generic;

namespace TorsaLin.Utilities
{
    /// <summary>
    /// 交互信息实体类
    /// </summary>
    public class DataInteractionEntity
    {
        public DataInteractionEntity()
        {
            this.InteractionEntities = new List<InteractionEntity>(20);
        }
        /// <summary>
        /// SOCKET号。每次重启该号会重新分配
        /// </summary>
        public uint TerminalCode { get; set; }

        /// <summary>
        /// 存储当前 SOCKET号下所有业务交互信息
        /// </summary>
        public List<InteractionEntity> InteractionEntities { get; set; }
    }

    public class InteractionEntity
    {
        public uint SourceClientId { get; set; }
        /// <summary>
        /// 应答的消息类型
        /// </summary>
        public ushort SourceMsgType { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public byte Seq { get; set; }


        /// <summary>
        /// 应答的Afn
        /// </summary>
        public byte Afn { get; set; }


        /// <summary>
        /// 数据字节数组
        /// </summary>
        public byte[] Context { set; get; }

        /// <summary>
        /// 上次发送时间
        /// </summary>
        public System.DateTime LastSendTime { get; set; }
        /// <summary>
        /// 已经发送的次数，如果等于总发送次数不再发送
        /// </summary>
        public int SendingTimes { get; set; }
       
    }

}
