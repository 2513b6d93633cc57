/*
 * Models the message that sends a file to the terminal's SD card, with the file name as its only
 * data contract member. The constructor sets the sequence code and flag on the base entity when
 * the object is created. The interface property reads that same code back from the base.
 */
using System;
using System.Runtime.Serialization;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys.FileTransfer
{
    /// <summary>
    /// FileDownload
    /// </summary>
    /// <remarks>
    /// MSGSEQ=0x0711---1809
    /// Creation Time: 2015-11-28 10:12:11
    /// </remarks>
    [Serializable]
    [DataContract(Name = "文件传输, SD卡文件下载 将文件发送到终端")]
    public class FileDownload : FileTransportEntity, ITerminalInteractive
    {
        private string _fileName; 

        #region Constructor
        public FileDownload()
        {
            base.MSGSEQ = 0x0711;
            base.Flag = 2;
        }
        #endregion

        #region Properities
        /// <summary>
        /// 文件名
        /// </summary>
        [DataMember(Name = "文件名")]
        public string FileName
        {
            get { return _fileName; }
            set { this._fileName = value; }
        }
        #endregion

        #region ITerminalInteractive Members
        /// <summary>
        /// This explicit implementation is visible only through an ITerminalInteractive reference
        /// and has no setter. It returns whatever value the base currently holds.
        /// </summary>
        ushort ITerminalInteractive.MSGSEQ
        {
            get { return base.MSGSEQ; }
        }
        #endregion
    }
}
