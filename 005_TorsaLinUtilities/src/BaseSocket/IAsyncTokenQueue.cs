using System.Collections.Generic;
namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    /// 异步令牌队列接口
    /// 存放客户端的TOKEN
    /// </summary>
    public interface IAsyncTokenQueue
    {
        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="token"></param>
        void Add(AsyncUserToken token);

        /// <summary>
        /// 查找
        /// </summary>
        /// <param name="tokenId">令牌ID</param>
        AsyncUserToken Find(int tokenId);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="tokenId"></param>
        void Remove(int tokenId);

        /// <summary>
        /// 产生的UserToken
        /// </summary>
        ICollection<AsyncUserToken> AsyncUserToken { get; }
    }
}
