/*
 * Vehicle fault unit F4: a key press with its time, position and IC card.
 * AFN 0x20 and FN 0x0008 are set by default; callers may overwrite both.
 */
using System;

namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 车辆故障F4:按钮事件上报
    /// </summary>
    public class VehicleFaultEntityF4 : BaseFNEntity
    {
        public VehicleFaultEntityF4()
        {
            AFN = 0x20;
            FN = 0x0008;
        }
        /// <summary>
        /// 按键
        /// </summary>
        public byte KeyPress { get; set; }
        /// <summary>
        /// 按键时间
        /// </summary>
        public DateTime KeyActionTime { get; set; }
        /// <summary>
        /// 经度
        /// </summary>
        public double Longitude { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        public double Latitude { get; set; }
        /// <summary>
        /// IC卡号
        /// </summary>
        public string IcCard { get; set; }
    }
}
