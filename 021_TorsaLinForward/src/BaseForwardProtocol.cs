
namespace TorsaLin.Forward
{
    /// <summary>
    /// 待转发协议基类
    /// </summary>
    public class BaseForwardProtocol : IForwardTarget, IForwardData
    {
        /// <summary>
        /// 目标数据库类型
        /// </summary>
        public int TargetDBType
        {
            get;
            set;
        }

        /// <summary>
        /// 信息类型
        /// </summary>
        public long MessageType
        {
            get;
            set;
        }

        public string Vin { get; set; }

        /// <summary>
        /// 协议版本
        /// </summary>
        public double Ver
        {
            get;
            protected set;
        }

        /// <summary>
        /// 协议简介
        /// </summary>
        public string Summary
        {
            get;
            protected set;
        }
    }
}
