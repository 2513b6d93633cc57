/*
 * Parameter items of the settings query, its answer and the setting request. Each constructor
 * sets the item's data item code; the members follow the wire layout of the parses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys.ParameterQuery
{
    [Serializable]
    [DataContract(Name = "终端服务器地址")]
    public class TerminalServerAddress : ProtocolUnitEntity
    {
        /// <summary>
        /// Sets data item code 0x02 on the base, and each item class here sets its own code the
        /// same way. DataContractSerializer builds objects without running constructors, so the
        /// code is set here only for instances created with new.
        /// </summary>
        public TerminalServerAddress() { base.DATA_ITEM = 0x02; }

        [DataMember(Name = "域名或IP")]
        public string DomainOrIP { get; set; }

        /// <summary>
        /// A ushort bounds the port to 0 through 65535.
        /// </summary>
        [DataMember(Name = "端口")]
        public ushort Port { get; set; }
    }

    [Serializable]
    [DataContract(Name = "终端上报频率")]
    public class TerminalReportingFrequency : ProtocolUnitEntity
    {
        public TerminalReportingFrequency() { base.DATA_ITEM = 0x03; }

        /// <summary>
        /// Both periods are separate ushort values, each 0 through 65535, carried together in one
        /// item.
        /// </summary>
        [DataMember(Name = "数据上传周期")]
        public ushort DataUploadPeriod { get; set; }

        [DataMember(Name = "心跳周期")]
        public ushort HeartBeatPeriod { get; set; }
    }

    [Serializable]
    [DataContract(Name = "终端最高速度")]
    public class TerminalMaximumSpeed : ProtocolUnitEntity
    {
        public TerminalMaximumSpeed() { base.DATA_ITEM = 0x04; }

        /// <summary>
        /// MaxSpead is a byte, so the highest speed this item can carry is 255.
        /// </summary>
        [DataMember(Name = "最高速度")]
        public byte MaxSpead { get; set; }
    }

    [Serializable]
    [DataContract(Name = "终端初始默认配置文件")]
    public class TerminalDefaultConfigurationFile : ProtocolUnitEntity
    {
        public TerminalDefaultConfigurationFile() { base.DATA_ITEM = 0x05; }

        /// <summary>
        /// One ConfigType byte travels beside content held as a string, so the file content is text
        /// rather than a byte array.
        /// </summary>
        [DataMember(Name = "配置类型")]
        public byte ConfigType { get; set; }

        [DataMember(Name = "文件内容")]
        public string FileContent { get; set; }
    }

    [Serializable]
    [DataContract(Name = "终端休眠模式")]
    public class TerminalDormancyMode : ProtocolUnitEntity
    {
        public TerminalDormancyMode() { base.DATA_ITEM = 0x06; }

        [DataMember(Name = "休眠模式")]
        public byte DormancyMode { get; set; }
    }

    [Serializable]
    [DataContract(Name = "SD卡存储频率")]
    public class TerminalSDCardMemoryFrequency : ProtocolUnitEntity
    {
        public TerminalSDCardMemoryFrequency() { base.DATA_ITEM = 0x07; }

        [DataMember(Name = "存储频率")]
        public ushort SdCarStroreageFrequency { get; set; }
    }

    [Serializable]
    [DataContract(Name = "疲劳驾驶")]
    public class TerminalFatigueDriving : ProtocolUnitEntity
    {
        public TerminalFatigueDriving() { base.DATA_ITEM = 0x08; }

        [DataMember(Name = "最长连续驾驶时间")]
        public ushort MaximumContinuousDrivingTime { get; set; }

        [DataMember(Name = "最短休息时间")]
        public ushort MinimumContinuousRestingTime { get; set; }
    }

    [Serializable]
    [DataContract(Name = "终端自动拍照间隔")]
    public class TerminalAutomaticPhotographingInterval : ProtocolUnitEntity
    {
        public TerminalAutomaticPhotographingInterval() { base.DATA_ITEM = 0x09; }

        [DataMember(Name = "拍照间隔")]
        public ushort AutomaticPhotographingInterval { get; set; }
    }

    [Serializable]
    [DataContract(Name = "终端目的地")]
    public class TerminalDestination : ProtocolUnitEntity
    {
        public TerminalDestination() { base.DATA_ITEM = 0x0A; }

        /// <summary>
        /// Coords is not created by the constructor, so it stays null until it is set.
        /// </summary>
        [DataMember(Name = "坐标")]
        public List<Coordinate> Coords { get; set; }
    }

    [Serializable]
    [DataContract(Name = "终端边界区域")]
    public class TerminalBorderRegion : ProtocolUnitEntity
    {
        public TerminalBorderRegion() { base.DATA_ITEM = 0x0B; }

        /// <summary>
        /// As in TerminalDestination, Coords starts null; this item adds one CoordinateType byte
        /// beside the list.
        /// </summary>
        [DataMember(Name = "坐标")]
        public List<Coordinate> Coords { get; set; }

        [DataMember(Name = "坐标类型")]
        public byte CoordinateType { get; set; }
    }

    [Serializable]
    [DataContract(Name = "SD卡总容量和剩余容量")]
    public class TerminalSDCardCapacity : ProtocolUnitEntity
    {
        public TerminalSDCardCapacity() { base.DATA_ITEM = 0x0C; }

        /// <summary>
        /// Total and remaining capacity are each a ushort, so each is at most 65535.
        /// </summary>
        [DataMember(Name = "总容量")]
        public ushort SdCardCapacity { get; set; }

        [DataMember(Name = "剩余容量")]
        public ushort SdCardSurplusStock { get; set; }
    }

    /// <summary>
    /// 终端存储目录查询 (按序号范围)
    /// </summary>
    [Serializable]
    [DataContract(Name = "终端存储目录")]
    public class TerminalStorageDirectory : ProtocolUnitEntity
    {
        public TerminalStorageDirectory() { base.DATA_ITEM = 0x0D; }

        /// <summary>
        /// Two ushort indices bound the requested range, and nothing here requires the start to be
        /// at or below the end.
        /// </summary>
        [DataMember(Name = "起始序号")]
        public ushort SdCardFileStatringIndex { get; set; }

        [DataMember(Name = "结束序号")]
        public ushort SdCardFileEndingIndex { get; set; }
    }

    /// <summary>
    /// 终端存储目录返回, 每个序号一个目录名
    /// </summary>
    [Serializable]
    [DataContract(Name = "终端存储目录返回")]
    public class TerminalStorageDirectoryRES : ProtocolUnitEntity
    {
        public TerminalStorageDirectoryRES()
        {
            // The answer has its own data item code, 0xFD, not the request's 0x0D.
            base.DATA_ITEM = 0xFD;
            // The list is created here so callers can Add entries at once. Objects built by
            // DataContractSerializer skip this constructor and get the list only from the data.
            FileDirectoryUnits = new List<FileDirectoryUnit>();
        }

        /// <summary>
        /// The total and the range bounds are separate ushort values, and nothing here ties the
        /// length of FileDirectoryUnits to them.
        /// </summary>
        [DataMember(Name = "目录总数")]
        public ushort SdCardExplorerCurrnetMaxCount { get; set; }

        [DataMember(Name = "起始序号")]
        public ushort DirectoryStartingIndex { get; set; }

        [DataMember(Name = "结束序号")]
        public ushort DirectoryEndingIndex { get; set; }

        [DataMember(Name = "目录")]
        public List<FileDirectoryUnit> FileDirectoryUnits { get; set; }
    }

    [Serializable]
    [DataContract(Name = "目录")]
    public class FileDirectoryUnit
    {
        [DataMember(Name = "目录名")]
        public string FileDirectoryName { get; set; }
    }

    /// <summary>
    /// 终端文件上传请求 (文件名及字节范围)
    /// </summary>
    [Serializable]
    [DataContract(Name = "文件上传")]
    public class FileTerminalUpload : ProtocolUnitEntity
    {
        public FileTerminalUpload() { base.DATA_ITEM = 0x10; }

        [DataMember(Name = "文件名")]
        public string UploadFileName { get; set; }

        /// <summary>
        /// The begin and end byte indices are uint, so offsets go up to 4294967295.
        /// </summary>
        [DataMember(Name = "起始字节")]
        public uint UploadFileBeginByteIndex { get; set; }

        [DataMember(Name = "结束字节")]
        public uint UploadFileEndByteIndex { get; set; }
    }

    /// <summary>
    /// 终端文件上传返回, 带文件大小和范围内的数据
    /// </summary>
    [Serializable]
    [DataContract(Name = "文件上传返回")]
    public class FileTerminalUploadRes : FileTerminalUpload
    {
        /// <summary>
        /// The base constructor runs first and sets 0x10, then this one overwrites it with 0x0F10,
        /// whose low byte is the request's 0x10. The class keeps the request's file name and byte
        /// range and adds size and data.
        /// </summary>
        public FileTerminalUploadRes() { base.DATA_ITEM = 0x0F10; }

        [DataMember(Name = "文件大小")]
        public uint UploadFileMaxSize { get; set; }

        /// <summary>
        /// UploadFileData stays null until set, and its length is not checked against the byte
        /// range.
        /// </summary>
        [DataMember(Name = "文件数据")]
        public byte[] UploadFileData { get; set; }
    }

    [Serializable]
    [DataContract(Name = "诊断数据")]
    public class UDSDiagnostic : ProtocolUnitEntity
    {
        public UDSDiagnostic() { base.DATA_ITEM = 0x11; }

        /// <summary>
        /// Diagnostic data is raw bytes, with no length limit set here.
        /// </summary>
        [DataMember(Name = "诊断数据")]
        public byte[] DiagnosticData { get; set; }
    }

    [Serializable]
    [DataContract(Name = "ICCID查询")]
    public class ICCIDQuery : ProtocolUnitEntity
    {
        public ICCIDQuery() { base.DATA_ITEM = 0x12; }

        [DataMember(Name = "ICCID")]
        public string ICCID { get; set; }
    }

    [Serializable]
    [DataContract(Name = "SIM卡流量")]
    public class SIMCardFlux : ProtocolUnitEntity
    {
        public SIMCardFlux() { base.DATA_ITEM = 0x13; }

        /// <summary>
        /// UsedFlux is a uint, at most 4294967295.
        /// </summary>
        [DataMember(Name = "已用流量")]
        public uint UsedFlux { get; set; }
    }

    [Serializable]
    [DataContract(Name = "终端锁车状态")]
    public class TerminalLockCarStatus : ProtocolUnitEntity
    {
        public TerminalLockCarStatus() { base.DATA_ITEM = 0x14; }

        /// <summary>
        /// LockStatus is one byte, and its values are not defined in this code.
        /// </summary>
        [DataMember(Name = "锁车状态")]
        public byte LockStatus { get; set; }
    }
}
