using System.Collections.Generic;

namespace TorsaLin.Utilities
{
    /// <summary>
    /// 终端下线线程会定时清理终端对应对象缓存。
    /// </summary>
    public interface ITerminalObjectQueue
    {
        /// <summary>
        /// 内存对象初始化
        /// </summary>
        /// <param name="count">总共有多少线程</param>
        /// <param name="terminalCode">终端编号</param>
        bool Init(int count, System.Action<uint> terminalCode);

        /// <summary>
        /// 向内存中加载在线终端集合
        /// </summary>
        /// <param name="terminal">一旦终端在线，系统会自动添加对应关系</param>
        bool Push(TerminalEntity terminal);

        /// <summary>
        /// 更新终端
        /// </summary>
        /// <param name="entity"></param>
        void Update(TerminalEntity entity);

        /// <summary>
        /// 删除指定终端
        /// </summary>
        /// <param name="terminalcode">终端编号</param>
        void Delete(uint terminalcode);

        /// <summary>
        /// 更具编号找出单个终端实体
        /// </summary>
        /// <param name="terminalcode">终端编号</param>
        /// <returns></returns>
        TerminalEntity Find(uint terminalcode);

        /// <summary>
        /// 清空内存里的所有终端
        /// </summary>
        void DeleteAll();

        IEnumerable<TerminalEntity> FindAll();
    }
}
