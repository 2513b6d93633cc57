/*
 * Converts a raw DBC value by subtracting 40, then replacing results outside -40 to 210 with 0xFF
 * (255), and returns the result as decimal.
 */
namespace TorsaLin.Forward
{
public  class md5电机控制器温度 :IProtocolRange
    {

        #region 接口项
        /// <summary>
        /// 数据接口
        /// </summary>
        public string codeString { get; set; }

        /// <summary>
        /// 检查DBC数据值有效性并且 获取一个数值
        /// </summary>
        /// <param name="entity">扩展数据实体</param>
        /// <param name="dbcval">当前DBC数据值</param>
        /// <returns>返回处理后的DBC数据值</returns>
        public decimal CheckGetValue(BaseExchangeProtocolEntity entity, decimal dbcval)
        {
            //1.解析表达式以;分开
            //2.按;数组顺序生成代码
            #region 动态表达式
            double n = (double)dbcval;
            // For example, dbcval 100 gives n = 60, which is in range, so the method returns 60.
            n = n - 40;
            // Both limits are inclusive, so raw 0 gives -40 and raw 250 gives 210, while raw 251
            // gives 211 and returns 255.
            n = (n < -40 || n > 210) ? 0xFF : n;
            #endregion
            decimal result = (decimal)n;
            return result;
        }

 
         

        /// <summary>
        /// 值表达式字符串
        /// </summary>
        public string ValueRange
        {
            // The two statements in this string are separated by ';', and they match the
            // statements in CheckGetValue.
            get { return "n-40;(n<-40||n>210)?0xFF:n"; }
        }

        public string Md5
        {
            get
            {
                return "20B6C3B04000C6008000305120007010";
            }
        }

        public string Name
        {
            get { return "电机控制器温度"; }
        }




        #endregion

    }
}
