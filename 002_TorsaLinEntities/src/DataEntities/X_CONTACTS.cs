/*
 * A contact who gets the SOS short messages.
 */
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 联系人
    /// </summary>
    public class X_CONTACTS : BaseDataEntity
    {
        public X_CONTACTS()
        {
            InterfaceId = 15;
        }

        public string CONTACTNAME { get; set; }
        public string CONTACTPHONE { get; set; }
    }
}
