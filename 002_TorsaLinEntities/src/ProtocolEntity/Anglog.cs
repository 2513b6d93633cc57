using System;

namespace TorsaLin.Entities.ProtocolEntity
{
    /// <summary> 模拟量配置信息
    /// </summary>
    [Serializable]
    public class Anglog
    {
        /// <summary> 偏移量数据类型
        /// </summary>
        private int offsetDataType;
        /// <summary> 偏移量数据类型
        /// </summary>
        public int OffsetDataType
        {
            get { return offsetDataType; }
            set { offsetDataType = value; }
        }

        /// <summary> 偏移量数据 
        /// </summary>
        private string offSetData;
        /// <summary>  偏移量数据
        /// </summary>
        public string OffSetData
        {
            get { return offSetData; }
            set { offSetData = value; }
        }

        /// <summary> 系数数据类型
        /// </summary>
        private int rateDataType;
        /// <summary> 系数数据类型
        /// </summary>
        public int RateDataType
        {
            get { return rateDataType; }
            set { rateDataType = value; }
        }

        /// <summary> 系数数据 
        /// </summary>
        private string rateData;
        /// <summary>  系数数据
        /// </summary>
        public string RateData
        {
            get { return rateData; }
            set { rateData = value; }
        }
    }
}
