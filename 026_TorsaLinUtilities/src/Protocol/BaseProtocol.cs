using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;


namespace TorsaLin.Utilities.Protocol
{
    /// <summary>
    /// TCP协议实体类
    /// </summary>
    [DataContract]
    public class BaseTcpProtocolEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public BaseTcpProtocolEntity()
        {
            IsMultiPacket = 0;
            MessageCurrentSEQ = 0;
            MessageTotalLength = 0;
            ReceiveTime = DateTime.Now;
            ProtocolUnitEntities = new List<ProtocolUnitEntity>();
        }
        /// <summary>
        /// 通道ID或管道序号,有效值在1-65535之间
        /// </summary>
        public ushort MSGSEQ { get; set; }
        /// <summary>
        /// 消息体长（消息单元的长度和）
        /// </summary>
        public int Length { get; set; }
        /// <summary>
        /// 终端唯一ID/SessionCode
        /// </summary>
        public string UserFlag { get; set; }
        /// <summary>
        /// 1：多包 0：单包
        /// </summary>
        public int IsMultiPacket { get; set; }
        /// <summary>
        /// 消息流水序号
        /// </summary>
        public ushort SEQ { get; set; }
        /// <summary>
        /// 消息总包数
        /// </summary>
        public ushort MessageTotalLength { get; set; }
        /// <summary>
        /// 当前包号
        /// </summary>
        public ushort MessageCurrentSEQ { get; set; }
        /// <summary>
        /// 数据接收时间
        /// </summary>
        public DateTime ReceiveTime { get; set; }
        /// <summary>
        /// 处理结束时间
        /// </summary>
        public DateTime SendTime { get; set; }
        /// <summary>
        /// 消息协议单元
        /// </summary>
       [DataMember(Name="消息协议单元")]
        public List<ProtocolUnitEntity> ProtocolUnitEntities { get; set; }
    }

    /// <summary>
    /// UDP协议实体
    /// </summary>
    public class BaseUdpProtocolEntity
    {
        private Dictionary<UInt16, Protocol.IUnitEntity> _unitsDictionary;
        private List<Protocol.IUnitEntity> _Units = new List<IUnitEntity>();

        public BaseUdpProtocolEntity()
        {
            Answer = false;
        }

        /// <summary>
        /// 命令长度
        /// </summary>
        public int Length { get; set; }
        /// <summary>
        /// 集中器编号
        /// </summary>
        public uint TerminalCode { get; set; }
        /// <summary>
        /// 通信功能码
        /// </summary>
        public byte Afn { get; set; }
        /// <summary>
        /// 序列
        /// </summary>
        public byte Seq { get; set; }
        /// <summary>
        /// 物理接收,发送时间
        /// </summary>
        public DateTime TravelTime { get; set; }
        /// <summary>
        /// 如果是请求返回True 如果是应答返回False
        /// </summary>
        public bool Answer { get; set; }
        /// <summary>
        /// 单元
        /// </summary>
        public List<IUnitEntity> Units
        {
            get
            {
                return _Units;
            }
            set
            {
                _Units = value;
            }
        }
        /// <summary>
        /// 字典化数据域
        /// </summary>
        public Dictionary<UInt16, IUnitEntity> UnitsDictionary
        {
            get
            {
                if (_unitsDictionary == null || _unitsDictionary.Count != Units.Count)
                {
                    _unitsDictionary = Units.ToDictionary(p => p.FN);
                }
                return _unitsDictionary;
            }
        }
    }

    /// <summary>
    /// 协议消息头
    /// </summary>
    [Serializable]
    [DataContract(Name = "命令单元")]
    public class ProtocolUnitEntity
    {
        /// <summary>
        /// 命令单元标识
        /// </summary>
        public UInt16 DATA_ITEM { get; set; }
    }
}
