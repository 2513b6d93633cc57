/*
 * Parameter unit F13: how often the SD card records statistics.
 * AFN 0x04 and FN 0x0110 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数F13:U盘统计数据的记录频率
    /// </summary>
    public class ParameterEntityF13 : BaseFNEntity
    {
        public ParameterEntityF13()
        {
            AFN = 0x04;
            FN = 0x0110;
        }
        /// <summary>
        /// SD卡存储频率，单位: 秒
        /// </summary>
        public ushort SdCarStroreageFrequency { get; set; }
    }
}
