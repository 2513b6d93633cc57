using System.Threading;

namespace TorsaLin.Utilities.Proxy
{
    /// <summary>
    /// 数据网关接口
    /// </summary>
    public interface IDataSocketServer
    {
        /// <summary>
        /// 监听线程
        /// </summary>
        Thread ListenThread { get; }

        /// <summary>
        /// 开始
        /// </summary>
        void BeginWork();

        /// <summary>
        /// 关闭
        /// </summary>
        void Close();
    }
}
