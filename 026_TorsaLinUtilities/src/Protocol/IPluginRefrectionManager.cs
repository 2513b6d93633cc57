namespace TorsaLin.Utilities.Protocol
{
    using TorsaLin.Utilities.LogicInterface;
    using System.Collections.Generic;

    /// <summary>
    /// 插件反射管理器接口 IPluginRefrectionManager
    /// </summary>
    public interface IPluginRefrectionManager
    {
        /// <summary>
        /// 根据 指定的AFN FN 获取FnProtocolEntity类
        /// </summary>
        /// <param name="afn">AFN</param>
        /// <param name="fn">FN</param>
        /// <returns>返回functionUnit 实体对象 功能单元</returns>
        IUnitMethod GetMethod(byte afn, ushort fn);

        /// <summary>
        /// 根据 指定的AFN FN 获取UdpFormat 类
        /// </summary>
        /// <param name="afn">AFN</param>
        /// <param name="fn">FN</param>
        /// <returns>返回UdpFormat 实体对象  功能单元</returns>
        IUdpUnitLogic GetLogicUnitMethod(byte afn, ushort fn);

        /// <summary>
        /// 根据 指定的AFN FN 获取UdpFormat 类
        /// </summary>
        /// <param name="afn">AFN</param>
        /// <returns>返回TransputLogic 实体对象</returns>
        IUdpLogic GetUDPLogic(byte afn);

        /// <summary>
        /// 根据 指定的AFN GetTranslation 类
        /// </summary>
        /// <param name="afn">AFN</param>
        /// <returns>返回ITranslation 实体对象</returns>
        ITranslation GetTranslation(byte afn);
        /// <summary>
        /// 根据 指定的AFN GetTranslation 类
        /// </summary>
        /// <param name="MSGSEQ"></param>
        /// <returns>返回ITranslation 实体对象</returns>
        ITranslation GetTranslation(ushort MSGSEQ);

        /// <summary>
        /// 获取所有 FnProtocolEntity类
        /// </summary>
        /// <returns>返回FnProtocolEntity 实体对象</returns>
        List<IUnitEntity> InitFullDic();

        /// <summary>
        /// Gets FunctionUnit Method 的 DIC
        /// </summary>
        Dictionary<byte, Dictionary<ushort, IUnitMethod>> UnitMethods { get; }

        /// <summary>
        /// Gets FunctionUnit Method 的 DIC
        /// </summary>
        Dictionary<byte, Dictionary<ushort, IUdpUnitLogic>> UnitLogicMethods { get; }

        /// <summary>
        /// Gets FunctionUnit 的 DIC
        /// </summary>
        Dictionary<byte, IUdpLogic> UDPLogicDictionary { get; }

        /// <summary>
        /// Gets tcp FunctionUnit 的 DIC
        /// </summary>
        Dictionary<ushort, ITcpParse> TcpParseDictionary { get; }
        /// <summary>
        /// Gets ITcpParse FunctionUnit 的 对象
        /// </summary>
        /// <param name="MSGSEQ"></param>
        /// <returns></returns>
        ITcpParse GetTcpParse(ushort MSGSEQ);

        

        /// <summary>
        /// Gets tcp FunctionUnit 的 DIC
        /// </summary>
        Dictionary<ushort, ITcpLogic> TcpLogicDictionary { get; }

        ITcpLogic GetTcpLogic(ushort MSGSEQ);
    }
}
