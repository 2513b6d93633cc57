/*
 * The login state of one terminal: Status 1 on-line, 0 off-line, with the GUID of its login.
 */
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 终端登录状态
    /// </summary>
    public class TerminalLoginStatusEntity : BaseDataEntity
    {
        public TerminalLoginStatusEntity()
        {
            InterfaceId = 6;
        }

        /// <summary> 1:在线 0:离线
        /// </summary>
        public int Status { get; set; }
        /// <summary> 登录码
        /// </summary>
        public string GUID { get; set; }
    }
}
