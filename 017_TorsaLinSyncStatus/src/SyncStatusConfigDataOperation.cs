/*
 * Formats a SQL select for the TORSALIN_SYNCDATACONFIG row whose TAGNAME equals the local tag name
 * from SyncStatusConfigManager, inserting the name directly as text; Update has an empty body.
 */
namespace TorsaLin.SyncStatus
{
    /// <summary>
    /// 与数据库交互类
    /// </summary>
    /// <remarks></remarks>
    public class SyncStatusConfigDataOperation
    {

        /// <summary>
        /// 检测当前线程的配置信息
        /// </summary>
        /// <remarks></remarks>
        public void CheckSyncCurrentSyncPoint()
        {
            string sql = string.Format("select *  FROM TORSALIN_SYNCDATACONFIG   where TAGNAME= '{0}' ", SyncStatusConfigManager.Instance.LocalPointTagName);

        }


        /// <summary>
        /// 更新配置信息
        /// </summary>
        public void Update()
        {
        }
    }
}
