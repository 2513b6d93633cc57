using TorsaLin.Utilities.Pool;

namespace TorsaLin.Forward
{
    /// <summary>
    /// 转发内容
    /// </summary>
    public class OTAForwardData : IForwardData, IForwardTarget
    {
        /// <summary>
        /// 遥测数据
        /// </summary>
        public ForwardData ForwardData { get; set; }
        /// <summary>
        /// 目标数据库类型
        /// </summary>
        public int TargetDBType { get; set; }

        /// <summary>
        /// 该项目版本号
        /// </summary>
        public double Ver { get; set; }

        public string Vin { get; set; }

        /// <summary>
        /// 典型数据解析
        /// </summary>
        public BaseForwardProtocol BaseForwardProtocol
        {
            get;
            set;
        }
    }
}
