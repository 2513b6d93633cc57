/*
 * Holds a software version string on a TerminalBaseProtocolEntity; the property stores and returns
 * any assigned value unchanged, null included.
 */
using System;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Entities
{
    /// <summary>
    /// 软件版本
    /// </summary>
    public class SoftwareVersionEntity : TerminalBaseProtocolEntity
    {
        private String _SoftwareVersion;

        public String SoftwareVersion
        {
            get { return _SoftwareVersion; }
            set { _SoftwareVersion = value; }
        }
    }
}
