namespace TorsaLin.Utilities
{
    /// <summary>
    /// 包含该接口的dll及类才会加载
    /// 继承该接口的类不需要添加  TorsaLin.Server任何引用， 同类的方法IBaseUnit 可以参考。
    /// </summary>
    public interface IProvider
    {
        /// <summary>
        /// 初始化数据,init开始执行位置，在类被创建之后马上执行，主要存储了生产者和消费者 队列的数据
        /// 方便直接调用底层队列。
        /// </summary>
        /// <returns></returns>
        bool Init();

        /// <summary>
        /// 名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 映射模块
        /// </summary>
        string ModuleName { get; }

        /// <summary>
        /// 功能描述
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 命名空间
        /// </summary>
        string NameSpace { get; }

        /// <summary>
        /// 版本
        /// </summary>
        string Version { get; }
    }

}
