/*
 * Plain holder classes with no logic. The non-generic one carries one UDP and one TCP protocol
 * entity, and the generic ones carry one or two values of caller-chosen types through Entity and
 * Entity1. Any field not set stays null or the type's default.
 */
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Utilities.Pool
{
    /// <summary>
    /// 带队列池的缓存类
    /// </summary>
    public class BuffEntityForPool
    {
        private BaseUdpProtocolEntity buffValueUdp;
        /// <summary>
        /// 缓存类
        /// </summary>
        public BaseUdpProtocolEntity BaseUdpProtocolEntity
        {
            get { return buffValueUdp; }
            set { buffValueUdp = value; }
        }

        private BaseTcpProtocolEntity buffValueTcp;
        /// <summary>
        /// 缓存类
        /// </summary>
        public BaseTcpProtocolEntity BaseTcpProtocolEntity
        {
            get { return buffValueTcp; }
            set { buffValueTcp = value; }
        }


    }
    /// <summary>
    /// 带队列池的缓存类
    /// </summary>
    public class BuffEntityForPool<T>
    {
        private T buffValue;
        /// <summary>
        /// 缓存类
        /// </summary>
        public T Entity
        {
            get { return buffValue; }
            set { buffValue = value; }
        }
    }
    /// <summary>
    /// Two-value variant; Entity and Entity1 are independent, and either may be left unset.
    /// </summary>
    public class BuffEntityForPool<T, T1>
    {
        private T buffValue;
        /// <summary>
        /// 缓存类
        /// </summary>
        public T Entity
        {
            get { return buffValue; }
            set { buffValue = value; }
        }

        private T1 buffValue1;
        /// <summary>
        /// 缓存类
        /// </summary>
        public T1 Entity1
        {
            get { return buffValue1; }
            set { buffValue1 = value; }
        }
    }
}
