/*
 * Control unit F8: the current time sent to the terminal to set its clock.
 * AFN 0x05 and FN 0x0080 are set by default; callers may overwrite both.
 */
using System;

namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 控制F8:校时
    /// </summary>
    public class ControlEntityF8 : BaseFNEntity
    {
        public ControlEntityF8()
        {
            AFN = 0x05;
            FN = 0x0080;
        }
        /// <summary>
        /// 当前时间
        /// </summary>
        public DateTime CurrentTime { get; set; }
    }
}
