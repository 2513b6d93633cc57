/*
 * Holds settable function and item codes with defaults, a version fixed at 0, and an error code
 * that callers must fill in.
 */
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 查询从节点实时数据
    /// </summary>
    public class RealtimeUpDataEntityF12 : IUnitEntity
    {
        private byte _afn = 0x0C;
        public byte AFN
        {
            get { return _afn; }
            set { _afn = value; }
        }
        /// <summary>
        /// Starts at 264 on each new instance, and callers may overwrite it.
        /// </summary>
        private ushort _fn = 264;
        public ushort FN
        {
            get { return _fn; }
            set { _fn = value; }
        }
        public int Ver
        {
            get
            {
                return 0;
            }
        }
        #region IUnitEntity 成员
        /// <summary>
        /// Stays null until a caller assigns it.
        /// </summary>
        private string _errorCode;
        public string ErrorCode
        {
            get
            {
                return _errorCode;
            }
            set
            {
                _errorCode = value;
            }
        }
        #endregion
    }
}
