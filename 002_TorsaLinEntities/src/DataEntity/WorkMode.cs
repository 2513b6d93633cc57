namespace TorsaLin.Entities.DataEntity
{
    /// <summary>
    /// 工作模式
    /// </summary>
    public enum WorkMode
    {
        /// <summary>
        /// 新增数据
        /// </summary>
        Add = 1,
        /// <summary>
        /// 更新开始时间
        /// </summary>
        UpdateBegin = 2,
        /// <summary>
        /// 更新结束时间
        /// </summary>
        UpdateEndtime = 3,
        Finishing = 4,
    }
}
