/*
 * A serializable pair of a DBC MD5 string and the time it changed. Because of [Serializable],
 * binary serialization writes both private fields.
 */
using System;

namespace TorsaLin.Utilities
{
    /// <summary>
    /// 历史记录实体
    /// </summary>
    [Serializable]
    public class DBCHistoryRecord
    {
        #region Properties

        private string _dbcMd5Context;
        /// <summary>
        /// 当前的DBC MD5匹配码
        /// </summary>
        public string DBCMD5Context
        {
            get { return _dbcMd5Context; }
            set { _dbcMd5Context = value; }
        }

        private DateTime _dbcChangeTime;
        /// <summary>
        /// 改变时间
        /// </summary>
        public DateTime DBCChangeTime
        {
            get { return _dbcChangeTime; }
            set { _dbcChangeTime = value; }
        }
        #endregion
    }
}
