/*
 * DBC rows a terminal reported, written to the database in the background.
 */
namespace TorsaLin.DataProvider.Buffer
{
    /// <summary>
    /// 后台自动更新DBC文件缓冲区
    /// </summary>
    public class DBCFileBuff : DbEntityBuffer
    {
        private static DBCFileBuff _instance;

        public static DBCFileBuff Create()
        {
            return _instance ?? (_instance = new DBCFileBuff());
        }

        public override string Name
        {
            get { return "后台自动更新DBC文件缓冲区"; }
        }

        public override string Description
        {
            get { return "后台自动更新DBC文件缓冲区"; }
        }
    }
}
