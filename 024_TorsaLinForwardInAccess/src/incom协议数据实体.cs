namespace TorsaLin.Forward.InAccess
{
    /// <summary>
    /// incom协议 - 实时数据实体
    /// </summary>
    public class 实时数据实体 : BaseExchangeProtocolEntity
    {

    }
    /// <summary>
    /// incom协议 - 故障数据实体
    /// </summary>
    public class 故障数据实体 : BaseExchangeProtocolEntity
    {

    }

}
