using System;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Entities.ProtocolEntity
{
    /// <summary> 文件传输实体
    /// </summary>
    public class FileTransportEntity : TerminalBaseProtocolEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public FileTransportEntity()
        {
            Afn = 0x0f;
            TravelTime = System.DateTime.Now;
        }

        /// <summary> 文件标识
        /// </summary>
        public byte Flag;
        /// <summary> 文件属性
        /// </summary>
        public byte FileAttribute;
        /// <summary> 文件总块数
        /// </summary>
        public ushort FileTotalBlock;
        /// <summary>  文件当前块数
        /// </summary>
        public ushort FileCurrentBlock;
        /// <summary> 当前块长度
        /// </summary>
        public ushort CurrentBlockLenght
        {
            get
            {
                if (CurrentBlockData == null)
                    return 0;
                return (ushort)CurrentBlockData.Length;
            }
        }
        /// <summary> 当前块数据
        /// </summary>
        public byte[] CurrentBlockData;
        /// <summary> 文件版本
        /// </summary>
        public string FileVersion;
        /// <summary>  文件名称
        /// </summary>
        public string FileName;
        /// <summary> 存放路径
        /// </summary>
        public string StorePath;
    }
}
