/*
 * A registered terminal: bar code, binding flag, the history sequence it is stored under and its
 * firmware version. Only terminals with such a row may log in.
 */
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntities
{
    /// <summary> 终端基础配置
    /// </summary>
    public class TerminalBaseConfigEntity : BaseDataEntity
    {
        public TerminalBaseConfigEntity()
        {
            InterfaceId = 7;
        }

        /// <summary> 终端条码
        /// </summary>
        public string BarCode { get; set; }
        /// <summary> 是否绑定车辆
        /// </summary>
        public bool IsBinding { get; set; }
        /// <summary> 固件版本
        /// </summary>
        public string FirmwareVer { get; set; }
    }
}
