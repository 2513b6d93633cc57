namespace TorsaLin.Utilities.Pool
{
    /// <summary>
    /// 池接口
    /// </summary>
    public interface IPool
    {
        /// <summary>
        /// 返还
        /// </summary>
        /// <param name="bakcObject"></param>
        void Push(object bakcObject);
    }
}
