namespace TorsaLin.Utilities.Pool
{
    /// <summary>
    /// 所有的短连接与工作线程与Acceptor线程隔离
    /// UDP中：
    /// .1)UDP收到一个UDP包后马上将它交给UDP服务管理器。
    /// .2)UDP服务管理器将它交给一个国出工作线程《比如数据库。
    /// .3)消费者线程处理完  放到堵塞队列中。UDP服务管理器将果集返回给UDP终端。
    /// </summary>
    public interface IPool
    {
        /// <summary>
        /// 归还某个对象
        /// </summary>
        /// <param name="bakcObject"></param>
        void Push(object bakcObject);
    }
}
