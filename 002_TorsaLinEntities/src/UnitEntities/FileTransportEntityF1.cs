/*
 * File transfer unit F1: one block of a file sent to the terminal; the name goes with the block after
 * the last.
 * AFN 0x0F and FN 0x0001 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 文件传输F1
    /// </summary>
    public class FileTransportEntityF1 : BaseFNEntity
    {
        public FileTransportEntityF1()
        {
            AFN = 0x0F;
            FN = 0x0001;
        }
        /// <summary>
        /// 文件标识
        /// </summary>
        public byte Flag { get; set; }
        /// <summary>
        /// 文件属性
        /// </summary>
        public byte FileAttribute { get; set; }
        /// <summary>
        /// 文件总块数
        /// </summary>
        public ushort FileTotalBlock { get; set; }
        /// <summary>
        /// 文件当前块数
        /// </summary>
        public ushort FileCurrentBlock { get; set; }
        /// <summary>
        /// 当前块长度
        /// </summary>
        public ushort CurrentBlockLenght { get; set; }
        /// <summary>
        /// 当前块数据
        /// </summary>
        public byte[] CurrentBlockData { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 存放路径
        /// </summary>
        public string StorePath { get; set; }
    }
}
