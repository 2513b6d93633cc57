using System;
using System.Collections.Generic;

namespace TorsaLin.Utilities.Proxy
{
    /// <summary>
    /// 客户端队列
    /// </summary>
    public interface IClientSocketQueue
    {

        /// <summary>
        /// 队列长度
        /// </summary>
        int Count { get; }
        /// <summary>
        /// 增加客户端
        /// </summary>
        /// <param name="Client">客户端连接</param>
        /// <returns>返回客户端唯一性标识</returns>
        bool Add(APIClientStateObject Client);

        /// <summary>
        /// 修改代理
        /// </summary>
        /// <param name="Client">状态对象</param>
        bool Update(APIClientStateObject Client);

        /// <summary>
        /// 根据会话ID去查找客户端连接
        /// </summary>
        /// <param name="SessionID"></param>
        /// <returns></returns>
        APIClientStateObject Find(String SessionID);

        /// <summary>
        /// 根据会话ID去查找客户端连接
        /// </summary>
        /// <param name="TerminalCode"></param>
        /// <param name="UserToken">用户令牌代表一个连接</param>
        /// <returns></returns>
        APIClientStateObject Find(UInt32 TerminalCode, String UserToken);

        /// <summary>
        /// 移除代理
        /// </summary>
        /// <param name="SessionID">会话ID</param>
        bool Remove( String SessionID);

        /// <summary>
        /// 用户列表
        /// </summary>
        /// <returns></returns>
        List<APIClientStateObject> GetAll();

    }
}
