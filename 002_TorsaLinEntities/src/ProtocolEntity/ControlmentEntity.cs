using System;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Entities.ProtocolEntity
{
    public class ControlmentEntity : TerminalBaseProtocolEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ControlmentEntity()
        {
            this.Afn = 0x05;
            this.TravelTime = DateTime.Now;
        }
        /// <summary> 命令下发序列
        /// </summary>
        private byte txSeq;
        /// <summary> 命令下发序列
        /// </summary>
        public byte TxSeq
        {
            get { return txSeq; }
            set { txSeq = value; }
        }

        /// <summary> 接收超时时间
        /// </summary>
        private ushort receiveTimeout;
        /// <summary> 接收超时时间
        /// </summary>
        public ushort ReceiveTimeout
        {
            get { return receiveTimeout; }
            set { receiveTimeout = value; }
        }

        /// <summary> 下发报文列表
        /// </summary>
        private VirtualCanItem[] canRequestList;
        /// <summary> 下发报文列表
        /// </summary>
        public VirtualCanItem[] CanRequestList
        {
            get { return canRequestList; }
            set { canRequestList = value; }
        }
        public string FileOrDirectory;
        /// <summary>
        /// 是否自动拍照
        /// </summary>
        public bool IsAutoCamera;
        public string DiagnosisCommand;
        public bool DiagnosisCommandExecuteState;
        public uint SendOrder;
        /// <summary> 升级文件内容校验
        /// </summary>
        private byte[] ecuUploadSessionMd5;
        /// <summary> 升级文件内容校验
        /// </summary>
        public byte[] EcuUploadSessionMd5
        {
            get { return ecuUploadSessionMd5; }
            set { ecuUploadSessionMd5 = value; }
        }

        /// <summary> ECU升级指令
        /// </summary>
        private byte ecuUploadcmd;
        /// <summary> ECU升级指令
        /// </summary>
        public byte EcuUploadcmd
        {
            get { return ecuUploadcmd; }
            set { ecuUploadcmd = value; }
        }

        /// <summary> 累计清零
        /// </summary>
        public byte CumulativeCleared;
        /// <summary>  充放电控制
        /// </summary>
        public byte ChargeControl;
        /// <summary> 充电类型
        /// </summary>
        public byte ChargeType;
        /// <summary> 充电枪编号
        /// </summary>
        public byte ChargeGunNo;
        /// <summary> 充电费计算方式 
        /// </summary>
        public byte ChargeOverType;
        /// <summary> 自定义费用
        /// </summary>
        public ushort ChargeOverPrice;
        /// <summary> 时段1电价
        /// </summary>
        public ushort ChargePrice1;
        /// <summary> 时段2电价
        /// </summary>
        public ushort ChargePrice2;
        /// <summary> 时段3电价
        /// </summary>
        public ushort ChargePrice3;
        /// <summary>
        /// 时段4电价
        /// </summary>
        public ushort ChargePrice4;
        /// <summary> 综合电费
        /// </summary>
        public string ChargeForDay;
    }

    /// <summary>
    /// 模拟CAN实体类
    /// </summary>
    public class VirtualCanItem : ProtocolUnitEntity
    {
        private char attr;
        public char Attr
        {
            get { return attr; }
            set { attr = value; }
        }

        private byte port;
        public byte Port
        {
            get { return port; }
            set { port = value; }
        }

        private uint canID;
        public uint CanID
        {
            get { return canID; }
            set { canID = value; }
        }

        private byte canLength;
        public byte CanLength
        {
            get { return canLength; }
            set { canLength = value; }
        }

        private byte[] canMessage;
        public byte[] CanMessage
        {
            get { return canMessage; }
            set { canMessage = value; }
        }
    }
}
