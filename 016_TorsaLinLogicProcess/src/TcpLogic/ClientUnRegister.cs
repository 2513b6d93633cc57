/*
 * Works like ClientRegister in reverse. It removes the terminals listed in a
 * TerminalRegistrationEntity from a logged-in client, found in TcpClientQueue by UserFlag, and
 * pushes the updated client back. It then sends a ResponsedEntity whose Result is always 0, even
 * when the list is empty or names terminals the client never held. The reply is encoded by the
 * ITcpParse that PluginRefrectionManager returns for the reply's MSGSEQ and sent over the
 * connection found by the client's ConnectID. A missing parser is logged, and a missing connection
 * drops the reply without a log entry.
 */
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Core;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Queue;
using System.Collections.Generic;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.TcpLogic
{
    /// <summary>
    /// 取消注册
    /// </summary>
    public class ClientUnRegister : ITcpLogic
    {
        private IBaseUdpProtocolEntityMethod udpProtocolEntityMethod;
        private IPluginRefrectionManager pluginRefrectionManager;

        #region ITcpLogic 成员
        /// <summary>
        /// 支持 MSGSEQ
        /// </summary>
        public ushort MSGSEQ
        {
            get { return 0x0805; }
        }

        /// <summary>
        /// 工作单元
        /// </summary>
        public void DoWork(WaitTcpProcessEntity entity)
        {
            // It takes the same TerminalRegistrationEntity payload type that ClientRegister uses.
            TerminalRegistrationEntity entity1 = entity.ProtocolEntity as TerminalRegistrationEntity;
            if (entity1 == null)
                return;
            var client = TorsaLin.Utilities.Queue.TcpClientQueue.Create().GetClient(entity1.UserFlag);
            if (client == null)
            {
                // An unknown client means nothing is removed and no reply is sent.
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Warning, string.Format("ClientID={0},不存在.", entity.ProtocolEntity.UserFlag));
                return;
            }
            foreach (var item in entity1.Terminal)
            {
                // Each listed terminal is handed to Remove without first checking that the client
                // holds it.
                client.Remove(item);
            }
            // The client is pushed back before the reply, so removals stay stored even if sending
            // fails to happen.
            TcpClientQueue.Create().Push(client);//用户信息更新..
            ResponsedEntity entity2 = new ResponsedEntity();//取消注册应答
            entity2.UserFlag = "1";
            entity2.SEQ = client.Seq;
            entity2.SrcSerial = entity1.SEQ;
            entity2.SrcMSGSEQ = entity1.MSGSEQ;
            // Unlike ClientRegister, this handler never returns Result 5 for an empty list.
            entity2.Result = (byte)0;//0成功,1,乏参,2命令无效,3功能未启动,4不支持此命令,5没有注册对应的终端列表
            entity2.ResponseCode = (ushort)0;
            ITcpParse parse = PluginRefrectionManager.GetTcpParse(entity2.MSGSEQ);// 得到VO实体的解析方法.
            if (parse != null)
            {
                byte[] response = parse.Create(entity2);// 创建对应 VO的协议
                var eu = TcpConnetionQueue.Create().GetConnection(client.ConnectID);
                if (eu == null) return;
                if (response.Length > 0)
                {
                    eu.Send(response);
                }
            }
            else
            {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format("系统没有找到对应的 TCP协义解析方法,请确认是否添加 MSGSEQ:{0}", (entity2 as BaseTcpProtocolEntity).MSGSEQ));
            }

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
        private static string summary = "注册处理逻辑";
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
