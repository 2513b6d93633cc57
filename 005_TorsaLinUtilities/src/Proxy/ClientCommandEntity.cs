/*
 * Pairs a BaseProtocolEntity with step counters. As a struct it is copied on assignment, so
 * changing CurrentStep on a copy leaves the original unchanged.
 */
namespace TorsaLin.Utilities.Proxy
{
    public struct ClientCommandEntity
    {
        /// <summary>
        /// 命令包实体
        /// </summary>
        public BaseProtocolEntity CommandEntity;

        /// <summary>
        /// 当前步骤
        /// </summary>
        public int CurrentStep;

        /// <summary>
        /// 总步骤
        /// </summary>
        public int TotalStep;
    }
}
