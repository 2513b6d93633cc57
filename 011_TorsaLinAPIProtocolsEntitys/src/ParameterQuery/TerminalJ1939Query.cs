/*
 * Models the J1939 diagnostic error-code query as a data contract whose only payload is the error
 * code string. The constructor sets the data item code on the base, so every instance carries it
 * from creation.
 */
using System;
using System.Runtime.Serialization;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys.ParameterQuery
{

    /// <summary>
    ///  终端J1939诊断数据
    /// </summary>
    /// <remarks>
    /// Creation Time: 2015-12-08 14:30:09
    /// </remarks>


    [Serializable]
    [DataContract(Name = "J1939查询")]
    public class TerminalJ1939Query : ProtocolUnitEntity
    {
        private string TerminalFWDC;

        #region Constructor

        public TerminalJ1939Query()
        {
            base.DATA_ITEM = 0xF;
        }


        #endregion

        #region Properities
        /// <summary>
        ///  错误码
        /// </summary>
         [DataMember(Name = " J1939错误码")]
        public string ErrorCode
        {
            // ErrorCode is a plain accessor over TerminalFWDC with no checks, so null or empty
            // values pass through unchanged.
            get { return TerminalFWDC; }
            set { TerminalFWDC = value; }
        }
        #endregion
    }
}
