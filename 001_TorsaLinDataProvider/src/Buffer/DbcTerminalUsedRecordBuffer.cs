/*
 * The DBC a terminal started using (DbcTerminalUseredRecordEntity), written in the background.
 */
namespace TorsaLin.DataProvider.Buffer
{
    /// <summary>
    /// 后台自动更新终端DBC使用记录缓冲区
    /// </summary>
    public class DbcTerminalUsedRecordBuffer : DbEntityBuffer
    {
        private static DbcTerminalUsedRecordBuffer _instance;

        public static DbcTerminalUsedRecordBuffer Create()
        {
            return _instance ?? (_instance = new DbcTerminalUsedRecordBuffer());
        }

        public override string Name
        {
            get { return "后台自动更新终端DBC使用记录缓冲区"; }
        }

        public override string Description
        {
            get { return "后台自动更新终端DBC使用记录缓冲区"; }
        }
    }
}
