/*
 * Query unit F31: SD card capacity and free space.
 * AFN 0x0A and FN 0x0340 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数查询F31:SD卡容量
    /// </summary>
    public class ParameterEntityF31 : BaseFNEntity
    {
        public ParameterEntityF31()
        {
            AFN = 0x0A;
            FN = 0x0340;
        }
        /// <summary>
        /// 当前SD卡容量
        /// </summary>
        public ushort SdCardCapacity { get; set; }
        /// <summary>
        /// SD卡剩余空间
        /// </summary>
        public ushort SdCardSurplusStock { get; set; }
    }
}
