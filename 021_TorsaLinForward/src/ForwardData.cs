/*
 * Carries one source telemetry entity, plus a user token, an append string and its vehicle VIN,
 * through the forwarding path as an IForwardData. TorsaLinProtocolAppendInfo bundles a parsed
 * entity with the remote endpoint, the socket it came on and a pool reference.
 */
using TorsaLin.Utilities.Pool;
using System.Net;
using System.Net.Sockets;

namespace TorsaLin.Forward
{
    /// <summary>
    /// 数据转发器
    /// </summary>
    public class ForwardData : IForwardData
    {
        /// <summary>
        /// 源数据
        /// </summary>
        public BaseExchangeProtocolEntity SourceData
        {
            get;
            set;
        }

        /// <summary>
        /// 携带用户数据
        /// </summary>
        public object ToKen
        {
            get;
            set;
        }

        public string AppendInfo
        {
            get;
            set;
        }

        /// <summary>
        /// 该遥测信息所属车辆
        /// </summary>
        public string Vin
        {
            get;
            set;
        }

		public void CopyPropertyValue()
        {
        }
    }

    public class TorsaLinProtocolAppendInfo
    {
        public BaseExchangeProtocolEntity Protocol { get; set; }
        public EndPoint Point { get; set; }
        public Socket Handler { get; set; }

        public IPool Pool { get; set; }
    }
}
