/*
 * DBC variable names (DBCVariableEntity), written in the background.
 */
namespace TorsaLin.DataProvider.Buffer
{
    /// <summary>
    /// 后台自动更新DBC变量名缓冲区
    /// </summary>
    public class DBCVarinameBuffer : DbEntityBuffer
    {
        private static DBCVarinameBuffer _instance;

        /// <summary>
        /// Create builds an instance on its first call, and building one starts the base class's
        /// background writer; later calls return that same instance, so callers share one queue.
        /// </summary>
        public static DBCVarinameBuffer Create()
        {
            return _instance ?? (_instance = new DBCVarinameBuffer());
        }

        public override string Name
        {
            get { return "后台自动更新DBC变量名缓冲区"; }
        }

        public override string Description
        {
            get { return "后台自动更新DBC变量名缓冲区"; }
        }
    }
}
