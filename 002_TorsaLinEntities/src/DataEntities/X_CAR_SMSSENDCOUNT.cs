/*
 * Short messages sent on one day: an update adds COUNT to the day of SENDTIME.
 */
using System;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 当天短信发送数
    /// </summary>
    public class X_CAR_SMSSENDCOUNT : BaseDataEntity
    {
        public X_CAR_SMSSENDCOUNT()
        {
            InterfaceId = 12;
        }

        public DateTime SENDTIME { get; set; }
        public int COUNT { get; set; }
    }
}
