namespace TorsaLin.Forward
{
    /// <summary>
    /// 遥测检查数据值接口
    /// </summary>
    public interface IProtocolRange
    {
        /// <summary>
        /// 数据接口
        /// </summary>
        string codeString { get; set; }


        /// <summary>
        /// 检查DBC数据值有效性并且 获取一个数值
        /// </summary>
        /// <param name="entity">扩展数据实体</param>
        /// <param name="n">当前DBC数据值</param>
        /// <returns>返回处理后的DBC数据值</returns>
        decimal CheckGetValue(BaseExchangeProtocolEntity entity, decimal n);

        /// <summary>
        /// 值表达式字符串
        /// </summary>
        string ValueRange { get; }

        string Name 
        {
            get;
        }
    }
    
}
