namespace TorsaLin.Forward
{
    /// <summary>
    /// 转发数据
    /// </summary>
    public interface IForwardData
    {
        /// <summary>
        /// 所属车辆
        /// </summary>
        string Vin { get; set; }
    }
}
