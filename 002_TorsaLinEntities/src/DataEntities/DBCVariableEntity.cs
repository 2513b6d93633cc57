/*
 * One variable of a DBC: its serial (data column DATAn), data type and name.
 */
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> DBC变量
    /// </summary>
    public class DBCVariableEntity : BaseDataEntity
    {
        public DBCVariableEntity()
        {
            InterfaceId = 9;
        }

        /// <summary> DBC编号
        /// </summary>
        public int DbcId { get; set; }
        /// <summary> DBC的MD5
        /// </summary>
        public string MD5Code { get; set; }
        /// <summary> 序号
        /// </summary>
        public int Serial { get; set; }
        /// <summary> 数据类型
        /// </summary>
        public int DataType { get; set; }
        /// <summary> 变量名
        /// </summary>
        public string VariableName { get; set; }
    }
}
