namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    /// 数据数据缓存池
    /// </summary>
    public interface IDataBufferPool
    {
        /// <summary>
        /// 实始化方法
        /// </summary>
        /// <param name="capacity">字节大小</param>
        void Init(int capacity);

        /// <summary>
        /// 无条件赠与的方法
        /// </summary>
        /// <param name="de"></param>
        void Push(DataExchange de);

        /// <summary>
        /// 无条件取得对象
        /// </summary>
        /// <returns></returns>
        DataExchange Pop();

        /// <summary>
        /// 获取可用数量
        /// </summary>
        int Available { get; }

        /// <summary>
        /// 获取池大小
        /// </summary>
        int Capacity { get; }
    }
}
