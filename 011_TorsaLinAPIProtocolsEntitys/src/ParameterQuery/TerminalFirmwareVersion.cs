/*
 * Carries the terminal's firmware version as a single string in a data contract. The constructor
 * sets the data item code on the base, so each instance carries it before the version is assigned.
 */
using System;
using System.Runtime.Serialization;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys.ParameterQuery
{
    /// <summary>
    /// 终端固件版本
    /// </summary>
    /// <remarks>
    /// Creation Time: 2015-12-03 09:59:11
    /// </remarks>

    [Serializable]
    [DataContract(Name = "终端固件版本")]
    public class TerminalFirmwareVersion : ProtocolUnitEntity
    {
        private string _version;

        #region Constructor

        public TerminalFirmwareVersion()
        {
            base.DATA_ITEM = 0x1;
        }


        #endregion

        #region Properities
        /// <summary>
        /// 版本号
        /// </summary>
        [DataMember(Name = "版本号")]
        public string Version
        {
            // The version is stored exactly as given, with no format checks. If it is never set,
            // it stays null.
            get { return this._version; }
            set { this._version = value; }
        }
        #endregion
    }
}
