/*
 * Parameter unit F1 (set with AFN 4, queried with AFN 0x0A): data upload and heartbeat periods.
 * AFN 0x04 and FN 0x0001 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数F1:心跳周期和数据上传周期
    /// </summary>
    public class ParameterEntityF1 : BaseFNEntity
    {
        public ParameterEntityF1()
        {
            AFN = 0x04;
            FN = 0x0001;
        }
        /// <summary>
        /// 数据上传周期, 单位: 秒
        /// </summary>
        public ushort DataUploadPeriod { get; set; }
        /// <summary>
        /// 心跳周期, 单位: 秒
        /// </summary>
        public byte HeartBeatPeriod { get; set; }
    }
}
