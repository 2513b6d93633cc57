/*
 * Extension method that rounds a double to six decimal places for the converted charging events.
 */
using System;

namespace TorsaLin.Entities.DataEntity.CAN2ChargeEntitys
{
    /// <summary>
    /// 充电过程事件数据计算公用类
    /// </summary>
    public static class NumTool
    {
        /// <summary>
        /// 小数点 6位显示
        /// </summary>
        /// <param name="input">输入值</param>
        /// <returns></returns>
        public static double ToDouble6(this double input)
        {
            // Math.Round rounds exact midpoints to the even digit by default.
            return Math.Round(input, 6);
        }
    }
}
