/*
 * Parameter unit F10: how long the camera stays awake.
 * AFN 0x04 and FN 0x0102 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数F10:摄像头唤醒时长
    /// </summary>
    public class ParameterEntityF10 : BaseFNEntity
    {
        public ParameterEntityF10()
        {
            AFN = 0x04;
            FN = 0x0102;
        }
        /// <summary>
        /// 摄像头唤醒时长，单位：秒
        /// </summary>
        public ushort CameraTimespan { get; set; }
    }
}
