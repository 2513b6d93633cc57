/*
 * Query unit F33: one byte range of a file uploaded from the SD card.
 * AFN 0x0A and FN 0x0401 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数查询F33:SD卡文件上传
    /// </summary>
    public class ParameterEntityF33 : BaseFNEntity
    {
        public ParameterEntityF33()
        {
            AFN = 0x0A;
            FN = 0x0401;
        }
        /// <summary>
        /// SD卡本次上传的最大字节数
        /// </summary>
        public uint UploadFileMaxSize { get; set; }
        /// <summary>
        /// SD卡上传开始索引
        /// </summary>
        public uint UploadFileBeginByteIndex { get; set; }
        /// <summary>
        /// SD卡上传结束索引
        /// </summary>
        public uint UploadFileEndByteIndex { get; set; }
        /// <summary>
        /// SD卡上传文件名
        /// </summary>
        public string UploadFileName { get; set; }
        /// <summary>
        /// SD卡上传文件区间字节数组
        /// </summary>
        public byte[] UploadFileData { get; set; }
    }
}
