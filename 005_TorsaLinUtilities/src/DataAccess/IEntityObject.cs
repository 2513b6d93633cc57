/*
 * Abstract serializable base type giving derived entities a settable unsigned TerminalCode.
 */
using System;

namespace TorsaLin.Utilities.DataAccess
{
    [Serializable]
    public abstract class IEntityObject
    { 
        /// <summary>
        /// 逻辑Id
        /// </summary>
        public uint TerminalCode { get; set; } 
    }
}
