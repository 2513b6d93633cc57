/*
 * A driver: USERID is the id the terminal reports (Driverid, the IC card), USERNAME the name.
 */
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 驾驶员
    /// </summary>
    public class X_USER : BaseDataEntity
    {
        public X_USER()
        {
            InterfaceId = 14;
        }

        public string USERID { get; set; }
        public string USERNAME { get; set; }
    }
}
