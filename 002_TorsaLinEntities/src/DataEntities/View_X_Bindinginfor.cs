/*
 * A terminal bound to a car: the car id and its plate number (TerminalCode is the terminal).
 */
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 终端车辆绑定信息
    /// </summary>
    public class View_X_Bindinginfor : BaseDataEntity
    {
        public View_X_Bindinginfor()
        {
            InterfaceId = 13;
        }

        /// <summary> 车辆编号
        /// </summary>
        public decimal Carid { get; set; }
        /// <summary> 车牌号
        /// </summary>
        public string CARNUMBERSID { get; set; }
    }
}
