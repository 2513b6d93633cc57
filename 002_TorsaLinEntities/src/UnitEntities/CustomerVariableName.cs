/*
 * Holds one named variable with its serial, data type and MD5 string, and maps the serial to a
 * column name that is checked against the configured channel count.
 */
using System;
using TorsaLin.Utilities;
using System.Globalization;

namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 变量名
    /// </summary>
    [Serializable]
    public class CustomerVariableName
    {
        private string md5;
        public string MD5
        {
            get { return md5; }
            set { md5 = value; }
        }

        private int serial;
        public int Serial
        {
            get { return serial; }
            set { serial = value; }
        }
       

        private int dataType;
        public int DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }
        
        private string variableName;
        public string VariableName
        {
            get { return variableName; }
            set { variableName = value; }
        }

        /// <summary> 数据库存储列的名称
        /// </summary>
        public string ColumnName
        {
            get 
            {
                // Serial must lie in 1..Channel; zero or negative throws, so an unset serial
                // (default 0) is rejected.
                if (this.Serial <= 0)
                    throw new Exception("Serial is Error");
                if (this.Serial > CoreConfig.Create().OptionConfig.Channel)
                    throw new Exception("Serial is bigger than Max Serial.");
                // Example: Serial 7 gives "data7"; the invariant culture keeps the digits the same
                // on every machine.
                return "data" + this.Serial.ToString(CultureInfo.InvariantCulture);
            }
        }

    }
}
