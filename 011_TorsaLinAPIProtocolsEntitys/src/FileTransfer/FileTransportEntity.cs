/*
 * File transfer to a terminal, block by block: the common block fields, the firmware upgrade
 * request (0x0709) and the answers to firmware upgrade (0x0710) and file download (0x0712), which
 * report the block and whether it was taken. CurrentBlockLenght is sent before the data and
 * read back as its length, so it is set to CurrentBlockData's length.
 */
using System;
using System.Runtime.Serialization;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys.FileTransfer
{
    [Serializable]
    [DataContract(Name = "文件传输")]
    public class FileTransportEntity : BaseTcpProtocolEntity
    {
        /// <summary>
        /// 终端编号
        /// </summary>
        [DataMember(Name = "终端编号")]
        public uint TerminalCode { get; set; }

        /// <summary>
        /// 文件标识 1固件升级 2文件下载
        /// </summary>
        [DataMember(Name = "文件标识")]
        public byte Flag { get; set; }

        /// <summary>
        /// 文件总块数
        /// </summary>
        [DataMember(Name = "文件总块数")]
        public ushort FileTotalBlock { get; set; }

        /// <summary>
        /// 文件当前块数
        /// </summary>
        [DataMember(Name = "文件当前块数")]
        public ushort FileCurrentBlock { get; set; }

        /// <summary>
        /// 当前块长度
        /// </summary>
        [DataMember(Name = "当前块长度")]
        public ushort CurrentBlockLenght { get; set; }

        /// <summary>
        /// 当前块数据
        /// </summary>
        [DataMember(Name = "当前块数据")]
        public byte[] CurrentBlockData { get; set; }
    }

    /// <summary>
    /// 文件传输回应
    /// </summary>
    [Serializable]
    [DataContract(Name = "文件传输回应")]
    public class FileTransferResEntity : FileTransportEntity
    {
        /// <summary>
        /// 1成功 0失败
        /// </summary>
        [DataMember(Name = "是否成功")]
        public byte IsSuccress { get; set; }
    }

    /// <summary>
    /// 终端固件升级 MSGSEQ=0x0709
    /// </summary>
    [Serializable]
    [DataContract(Name = "终端固件升级")]
    public class FileFirmwareUpgrade : FileTransportEntity, ITerminalInteractive
    {
        public FileFirmwareUpgrade()
        {
            base.MSGSEQ = 0x0709;
            base.Flag = 1;
        }
    }

    /// <summary>
    /// 终端固件升级返回 MSGSEQ=0x0710
    /// </summary>
    [Serializable]
    [DataContract(Name = "终端固件升级返回")]
    public class FileFirmwareUpgradeRes : FileTransferResEntity
    {
        public FileFirmwareUpgradeRes()
        {
            base.MSGSEQ = 0x0710;
        }
    }

    /// <summary>
    /// 文件下载返回 MSGSEQ=0x0712
    /// </summary>
    [Serializable]
    [DataContract(Name = "文件下载返回")]
    public class FileDownloadRes : FileTransferResEntity
    {
        public FileDownloadRes()
        {
            base.MSGSEQ = 0x0712;
        }
    }
}
