namespace TorsaLin.Utilities
{
    /// <summary>
    /// UDP处理逻辑
    /// </summary>
    public interface IUdpLogic
    {
        /// <summary>
        /// AFN
        /// </summary>
        byte Afn { get; }

        /// <summary>
        /// 版本
        /// </summary>
        int Ver { get; }

        /// <summary>
        /// 说明
        /// </summary>
        string Summary { get; }

        Protocol.IBaseUdpProtocolEntityMethod ProtocolEntityMethod { get; set; }

        Protocol.IPluginRefrectionManager PluginRefrectionManager { get; set; }

        void BeginWork(Pool.WaitUdpProcessEntity sourceEntity);
    }
}
