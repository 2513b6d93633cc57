using System;
using System.Net;
using System.Net.Sockets;

namespace TorsaLin.Forward
{
    public interface ITargetConnection
    {
        IPEndPoint TargetEndPoint { get; set; }

        /// <summary>
        /// 最近一次心跳时间
        /// </summary>
        DateTime LastHeartbeatTime { get; set; }

        /// <summary>
        /// 连接的建立时间
        /// </summary>
        DateTime ConnectdTime { get; set; }

        /// <summary>
        /// 收到数据后的回调
        /// </summary>
        Action<ITargetConnection, Byte[]> OnReceived { get; set; }

        /// <summary>
        /// 建立连接的 Socket 实体
        /// </summary>
        Socket Socket { get; }

        /// <summary>
        /// 一条连接的类型 目标发送 和 目标接收
        ///只能是 接收后者 发送！接收
        /// </summary>
        TargetConnType ConnType { get; set; }

        /// <summary>
        /// 连接模型
        /// </summary>
        TargetConnModel ConnModel { get; set; }
        /// <summary>
        /// webService接口
        /// </summary>
        Action<Byte[], ITargetConnection> WebServiceSendHandler { get; set; }

        Action<Byte[], ITargetConnection> MultiplySendHandler { get; set; }

        /// <summary>
        /// 连接尝试的次数
        /// </summary>
        int ReConnected { get; set; }

        /// <summary>
        /// 下一次 可用连接时间
        /// </summary>
        DateTime NextConnTime { get; set; }

        /// <summary>
        /// 用户链接标志
        /// </summary>
        Object UserToKen { get; set; }

        /// <summary>
        /// 发送数据
        /// </summary>
        void Send(Byte[] data);

        /// <summary>
        /// 作为服务器 时接受连接请求
        /// </summary>
        /// <param name="socket"></param>
        /// <returns></returns>
        bool ServerAccept(Socket socket);
        /// <summary>
        /// 作为客户端 主动连接远端
        /// </summary>
        /// <returns></returns>
        bool ClientConn();

        /// <summary>
        /// 关闭
        /// </summary>
        /// <returns></returns>
        bool Close();

        Func<Byte[]> GetHeartbeat { get; set; }

        /// <summary>
        /// 连接关闭时的回调
        /// </summary>
        event EventHandler OnClose;

        /// <summary>
        // 连接成功或被接受回调
        /// </summary>
        event EventHandler OnConnedOrAccepted;



        bool StateReady { get; set; }
    }

    /// <summary>
    /// 连接的类型
    /// </summary>
    public enum TargetConnType
    {
        /// <summary>
        /// 尚未设置 类型
        /// </summary>
        None,
        /// <summary>
        /// 目标是单一连接类型 
        /// </summary>
        Single,
        /// <summary>
        /// 目标是多路接收连接
        /// </summary>
        Multiply,
        /// <summary>
        /// webservice连接
        /// </summary>
        WebService
    }

    public enum TargetConnModel
    {
        Client,
        Server
    }
}
