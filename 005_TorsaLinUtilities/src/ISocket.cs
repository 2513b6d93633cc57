using System.Net;

namespace TorsaLin.Utilities
{
    /// <summary>
    /// 网络通讯接口
    /// </summary>
    public interface ISocket
    {
        /// <summary>
        /// 初始化网络
        /// </summary>
        void Init(IPAddress ipAddress, int port);

        /// <summary>
        /// 开始
        /// </summary>
        void Start();

        /// <summary>
        /// 停止
        /// </summary>
        void Stop();

        /// <summary>
        /// 服务器停止状态
        /// </summary>
        bool IsRunning { get; set; }
    }
}
