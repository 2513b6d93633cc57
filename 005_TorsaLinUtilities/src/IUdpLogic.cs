/*
 * Handler per function class: Afn names the class it handles, and DoWork processes one
 * WaitProcessEntity.
 */
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Utilities
{
    public interface IUdpLogic
    {
        /// <summary>
        /// AFN
        /// </summary>
        Afn Afn { get; }

        /// <summary>
        /// 执行逻辑
        /// </summary>
        /// <param name="sourceEntity"></param>
        void DoWork(WaitProcessEntity sourceEntity);
    }
}
