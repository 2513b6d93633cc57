/*
 * A terminal started using a DBC (by its MD5) at BeginTime. DBCID is the id of that DBC, read
 * back with the record.
 */
using System;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 终端DBC使用记录
    /// </summary>
    public class DbcTerminalUseredRecordEntity : BaseDataEntity
    {
        public DbcTerminalUseredRecordEntity()
        {
            InterfaceId = 8;
        }

        /// <summary> DBC的MD5
        /// </summary>
        public string Md5Code { get; set; }
        /// <summary> DBC编号
        /// </summary>
        public int DBCID { get; set; }
        /// <summary> 开始使用时间
        /// </summary>
        public DateTime BeginTime { get; set; }
    }
}
