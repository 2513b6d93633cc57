/*
 * Handles an authentication packet from a TCP client. It builds a ClientEntity from the packet and
 * the queue entity's connection serial, and stores it in the shared TcpClientQueue. It then builds
 * a ResponsedEntity that acknowledges the packet and encodes it with the ITcpParse that
 * PluginRefrectionManager returns for the reply's MSGSEQ. The bytes go out over the connection
 * that TcpConnetionQueue holds under the client's ConnectID. PluginRefrectionManager must be set
 * before DoWork runs, because DoWork calls it directly.
 */
using System;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Queue;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.TcpLogic
{
    /// <summary>
    /// 客户端登录
    /// </summary>
    class ClientLogin : ITcpLogic
    {
        private IBaseUdpProtocolEntityMethod udpProtocolEntityMethod;
        private IPluginRefrectionManager pluginRefrectionManager;

        #region ITcpLogic 成员
        /// <summary>
        /// MSGSEQ
        /// </summary>
        public ushort MSGSEQ
        {
            get { return 0x0101; }
        }

        /// <summary>
        /// 工作处理单元
        /// </summary>
        /// <param name="entity">协议队列实体</param>
        public void DoWork(WaitTcpProcessEntity entity)
        {
            // A payload that is not an AuthenticationEntity, or is null, ends the call with no
            // client stored and no reply.
            AuthenticationEntity authEntity = entity.ProtocolEntity as AuthenticationEntity;
            if (authEntity == null)
                return;
            string ci = authEntity.UserFlag;// 连接套接字标识
            string userCode = authEntity.Key;// 鉴权编码
            ClientEntity client = new ClientEntity();
            client.ClientID = ci;
            // ConnectID comes from the queue entity's Serial, not from the packet, and it is the
            // key later used to find the live connection for the reply.
            client.ConnectID = entity.Serial;
            client.ClientType = authEntity.ClientType;
            client.LoginTime = authEntity.ReceiveTime;
            // The client is pushed before the reply is built, so it stays recorded even when no
            // parser or connection is found afterwards.
            TcpClientQueue.Create().Push(client);
            ResponsedEntity entity2 = new ResponsedEntity();//登录应答
            entity2.UserFlag = "1";
            entity2.SEQ = client.Seq;
            // SrcSerial and SrcMSGSEQ echo the request's SEQ and MSGSEQ back in the reply.
            entity2.SrcSerial = authEntity.SEQ;
            entity2.SrcMSGSEQ = authEntity.MSGSEQ;
            // Result 0 means success in the result codes listed in ClientRegister, and login
            // always answers with it.
            entity2.Result = 0;
            entity2.ResponseCode = (ushort)0;
            ITcpParse parse = PluginRefrectionManager.GetTcpParse(entity2.MSGSEQ);// 得到VO实体的解析方法.
            if (parse != null)
            {
                byte[] response = parse.Create(entity2);// 创建对应VO的协议
                var eu = TcpConnetionQueue.Create().GetConnection(client.ConnectID);
                // If the connection is gone, the reply is dropped without a log entry, but the
                // client stays in the queue.
                if (eu == null) return;
                // An empty byte array from the parser means nothing is sent.
                if (response.Length > 0)
                {
                    eu.Send(response);
                }
            }
            else
            {
                torsaLin.Logs.LogProvider.Create().Write(torsaLin.Logs.EventType.Error, string.Format("系统没有找到对应的 TCP协义解析方法,请确认是否添加 MSGSEQ:{0}", entity2.MSGSEQ));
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

        private static string summary="客户端鉴权处理逻辑";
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
