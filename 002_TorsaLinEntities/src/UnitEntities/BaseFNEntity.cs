/*
 * A data unit that carries only its function and item codes (AFN, FN), both settable and 0 by
 * default, and a version fixed at 0. Units without data use it as is; the other unit entities
 * derive from it and set their own AFN and FN.
 */
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 数据单元基类(只有AFN、FN)
    /// </summary>
    public class BaseFNEntity : IUnitEntity
    {
        private byte _afn;
        public byte AFN
        {
            get { return _afn; }
            set { _afn = value; }
        }
        private ushort _fn;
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
    }
}
