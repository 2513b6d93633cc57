/*
 * A key-press (SOS) alarm: BeginTime when the key was pressed, EndTime when released.
 */
using System;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 按键报警
    /// </summary>
    public class PressKeyAlarmEntity : BaseDataEntity
    {
        public PressKeyAlarmEntity()
        {
            InterfaceId = 11;
        }

        /// <summary> 1:按下 0:松开
        /// </summary>
        public int BtnPress { get; set; }
        public string Content { get; set; }
        public DateTime? BeginTime { get; set; }
        public DateTime? EndTime { get; set; }
        /// <summary> 驾驶员IC卡号
        /// </summary>
        public string JobCardNumber { get; set; }
        public string Remark { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}
