/*
 * Holds the SD card password setting as a single string data member. The constructor sets the data
 * item code on the base entity.
 */
using System;
using System.Runtime.Serialization;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys.ParameterQuery
{
    /// <summary>
    /// 设置SD卡密码
    /// </summary>
    /// <remarks>
    /// Creation Time: 2015-11-26 11:09:11
    /// </remarks>

    [Serializable]
    [DataContract(Name = "设置SD卡密码")]
    public class TerminalSDPassword : ProtocolUnitEntity
    {
        private string _password;

        #region Constructor

        public TerminalSDPassword()
        {
            // This code is written in decimal, while the other shown entities use hexadecimal
            // literals.
            base.DATA_ITEM = 21;
        }


        #endregion

        #region Properities
        /// <summary>
        /// SD卡密码
        /// </summary>
        [DataMember(Name = "SD卡密码")]
        public string Password
        {
            get { return this._password; }
            // The password is stored as given, with no length or content checks, and stays null
            // until it is set.
            set { this._password = value; }
        }
        #endregion
    }
}
