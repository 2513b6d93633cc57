namespace TorsaLin.Utilities
{
    /// <summary>
    /// 后台工作的线程
    /// 
    /// </summary>
    public interface IBackWoker
    {
        /// <summary>
        /// 名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 功能描述
        /// </summary>
        string Description { get; }

        bool IsRunning { get; set; }

        /// <summary>
        /// 该线程最大缓存数目
        /// </summary>
        int BufferSize { get; }

    }
}
