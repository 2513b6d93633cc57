/*
 * Login and logout states (TerminalLoginStatusEntity), each written into its terminal's row (TERMINALLOGINSTATUS).
 */
namespace TorsaLin.DataProvider.Buffer
{
    /// <summary>
    /// 后台自动更新终端登录状态缓冲区
    /// </summary>
    public class LoginExecuteBuffer : DbEntityBuffer
    {
        private static LoginExecuteBuffer _instance;

        public static LoginExecuteBuffer Create()
        {
            return _instance ?? (_instance = new LoginExecuteBuffer());
        }

        public override string Name
        {
            get { return "后台自动更新终端登录状态缓冲区"; }
        }

        public override string Description
        {
            get { return "后台自动更新终端登录状态缓冲区"; }
        }
    }
}
