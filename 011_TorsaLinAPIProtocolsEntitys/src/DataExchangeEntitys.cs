/*
 * Terminal data exchange (0x0803) and its data units: travel time (1), supply voltages (2), device
 * status (3), positioning (4) and dynamic data (5). Each constructor sets its code.
 */
using System;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys
{
    /// <summary>
    /// 终端数据交换 MSGSEQ=0x0803
    /// </summary>
    [Serializable]
    public class DataExchangeEntity : BaseTcpProtocolEntity
    {
        public DataExchangeEntity()
        {
            this.MSGSEQ = 0x0803;
        }

        public uint TerminalCode { get; set; }
    }

    /// <summary>
    /// 数据时间 (BCD 7字节)
    /// </summary>
    [Serializable]
    public class DataTravelTimUnitEntity : ProtocolUnitEntity
    {
        public DataTravelTimUnitEntity()
        {
            this.DATA_ITEM = 0x0001;
        }

        public DateTime TravelTime { get; set; }
    }

    /// <summary>
    /// 供电电压 (BCD 4字节)
    /// </summary>
    [Serializable]
    public class SupplyVoltageUnitEntity : ProtocolUnitEntity
    {
        public SupplyVoltageUnitEntity()
        {
            this.DATA_ITEM = 0x0002;
        }

        public double Voltage1 { get; set; }

        public double Voltage2 { get; set; }
    }

    /// <summary>
    /// 设备状态 (5字节)
    /// </summary>
    [Serializable]
    public class DeviceStatusUnitEntity : ProtocolUnitEntity
    {
        public DeviceStatusUnitEntity()
        {
            this.DATA_ITEM = 0x0003;
        }

        public byte[] Data { get; set; }
    }

    /// <summary>
    /// 定位数据 (21字节)
    /// </summary>
    [Serializable]
    public class PositioningUnitEntity : ProtocolUnitEntity
    {
        public PositioningUnitEntity()
        {
            this.DATA_ITEM = 0x0004;
        }

        public byte[] Data { get; set; }
    }

    /// <summary>
    /// 动态数据
    /// </summary>
    [Serializable]
    public class DynamicDataUnitEntity : ProtocolUnitEntity
    {
        public DynamicDataUnitEntity()
        {
            this.DATA_ITEM = 0x0005;
        }

        public byte[] SourceData { get; set; }

        /// <summary>
        /// DBC文件MD5
        /// </summary>
        public string Md5Code { get; set; }

        /// <summary>
        /// DBC变量个数
        /// </summary>
        public int VariablesCount { get; set; }
    }
}
