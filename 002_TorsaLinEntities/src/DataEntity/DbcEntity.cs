using TorsaLin.Utilities.DataAccess;
using TorsaLin.Entities.DataEntities;

namespace TorsaLin.Entities.DataEntity
{
    /// <summary>
    /// DBC实体类
    /// </summary>
    public class DbcEntity : IEntityObject
    {
        /// <summary>
        /// 版本的MD5
        /// </summary>
        public string MD5Code { get; set; }

        /// <summary>
        /// 变量
        /// </summary>
        public DBCVariableEntity[] Variables { get; set; }
    }
}
