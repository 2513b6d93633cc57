/*
 * Handles a generic response packet from a TCP client by refreshing that client's last activity
 * time. The ResponsedEntity's UserFlag is the key for the lookup in TcpClientQueue. An unknown
 * client gets a warning, and the response is dropped. A known client gets its LastSendOrReciveTime
 * set and is pushed back into the queue. DoWork sends no reply and does not use
 * PluginRefrectionManager or UdpProtocolEntityMethod.
 */
using System;
using System.Collections.Generic;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities.Queue;

namespace TorsaLin.Logic.Process.TcpLogic
{
    /// <summary>
    /// 应答
    /// </summary>
    public class ClientResponed : ITcpLogic
    {
        private IBaseUdpProtocolEntityMethod udpProtocolEntityMethod;
        private IPluginRefrectionManager pluginRefrectionManager;

        #region ITcpLogic 成员
        /// <summary>
        /// 支持 MSGSEQ
        /// </summary>
        public ushort MSGSEQ
        {
            get { return 0x0; }
        }

        /// <summary>
        /// 工作单元
        /// </summary>
        public void DoWork(WaitTcpProcessEntity entity)
        {
            // Payloads that are not a ResponsedEntity are ignored without a log entry.
            ResponsedEntity entity1 = entity.ProtocolEntity as ResponsedEntity;
            if (entity1 == null)
                return;
            var client = TorsaLin.Utilities.Queue.TcpClientQueue.Create().GetClient(entity1.UserFlag);
            if (client == null)
            {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, string.Format("客户Client = {0}不存在,响应丢弃.", entity1.UserFlag));
                return;
            }
            // DateTime.Now is local time when DoWork runs. Any delay in the processing queue
            // therefore makes this value later than the packet's actual receipt.
            client.LastSendOrReciveTime = DateTime.Now;
            TcpClientQueue.Create().Push(client);//用户信息更新..
        }

        /// <summary>
        /// 协议内容处理,UDP方法处理
        /// </summary>
        public IBaseUdpProtocolEntityMethod UdpProtocolEntityMethod
        {
            get { return udpProtocolEntityMethod; }
            set { udpProtocolEntityMethod = value; }
        }
        /// <summary>
        /// 命名空间解析器.
        /// </summary>
        public IPluginRefrectionManager PluginRefrectionManager
        {
            get { return pluginRefrectionManager; }
            set { pluginRefrectionManager = value; }
        }
        /// <summary>
        /// 版本
        /// </summary>
        public int Ver
        {
            get { return 0; }
        }
        private static string summary="通用应答,处理逻辑";
        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return summary; }
        }
        #endregion
    }
}
