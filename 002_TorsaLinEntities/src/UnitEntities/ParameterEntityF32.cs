/*
 * Query unit F32: one page of the SD card file explorer.
 * AFN 0x0A and FN 0x0380 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数查询F32:SD卡资源管理器
    /// </summary>
    public class ParameterEntityF32 : BaseFNEntity
    {
        public ParameterEntityF32()
        {
            AFN = 0x0A;
            FN = 0x0380;
        }
        /// <summary>
        /// 资源管理器当前可用文件最大数量
        /// </summary>
        public ushort SdCardExplorerMaxCount { get; set; }
        /// <summary>
        /// 资源管理器当前文件最小数量
        /// </summary>
        public ushort SdCardExplorerCurrentMinCount { get; set; }
        /// <summary>
        /// 资源管理器当前文件最大数量
        /// </summary>
        public ushort SdCardExplorerCurrnetMaxCount { get; set; }
        /// <summary>
        /// 资源管理器-文件夹
        /// </summary>
        public string SdCardExplorer { get; set; }
    }
}
