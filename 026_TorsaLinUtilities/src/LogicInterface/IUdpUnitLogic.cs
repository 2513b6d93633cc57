using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Utilities.LogicInterface
{
    /// <summary>
    /// 主要用来处理Udp透传数据及EventReport数据
    /// </summary>
    public interface IUdpUnitLogic
    {
        byte AFN { get; }
        ushort FN { get; }
        int Ver { get; }
        string Summary { get; }

        /// <summary>
        /// FN相同，但解码后数据不一样，则由该方法实现
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="terminal"></param>
        /// <param name="sourceEntity"></param>
        /// <returns></returns>
        bool Process(BaseUdpProtocolEntity entity, TerminalEntity terminal, WaitUdpProcessEntity sourceEntity);
    }
}
