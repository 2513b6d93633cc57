namespace TorsaLin.Utilities.Forwarding
{
    public class Binding
    {
        private byte _seq;  
        /// <summary>
        /// 平台ID
        /// </summary>
        public int PlatFormID { get; set; }
        /// <summary>
        /// 逻辑终端号
        /// </summary>
        public uint TerminalCode { get; set; }
        /// <summary>
        /// 车辆逻辑Id
        /// </summary>
        public int Alias { get; set; }
        /// <summary>
        /// 车牌号
        /// </summary>
        public string PlatLecense { get; set; }
        /// <summary>
        /// 车架号
        /// </summary>
        public string VinNo { get; set; }
        /// <summary>
        /// 电话号码
        /// </summary>
        public string SimPhone { get; set; }
        /// <summary>
        /// 鉴权码
        /// </summary>
        public string DivNum { get; set; }
        /// <summary>
        /// 消息流水号
        /// </summary>
        public byte Seq
        {
            get
            {
                _seq++;
                if (_seq == 0) _seq = 1;
                return _seq;
            }
        }
        public ProtocolVersion ProtocolVersion { get; set; }
        public Binding()
        {
            ProtocolVersion = ProtocolVersion.V1;
        }
    }
}
