using System;
using System.Collections.Generic;

namespace TorsaLin.Utilities.Proxy
{
    /// <summary>
    /// API接口管理器
    /// </summary>
    public interface IAPIQueueManager
    {
        /// <summary>
        /// 增加
        /// </summary>
        /// <returns></returns>
        bool Add(APIClientStateObject Client);

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="Client"></param>
        /// <returns></returns>
        bool Update(APIClientStateObject Client);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Client"></param>
        bool Remove(APIClientStateObject Client);

        /// <summary>
        /// 查询所有API接口客户端
        /// </summary>
        /// <returns></returns>
        List<APIClientStateObject> GetAll();

        /// <summary>
        /// 通过梅台编码和令牌查找API对象
        /// </summary>
        /// <param name="TerminalCode"></param>
        /// <param name="UserToken"></param>
        /// <returns></returns>
        APIClientStateObject Find(String TerminalCode, String UserToken);

    }
}
