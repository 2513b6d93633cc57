/*
 * Command sent to the terminal named by TerminalCode, carrying a URL, a transfer kind and optional
 * credentials. The constructor sets the message sequence. The interface members expose that same
 * base value read-only, along with a fixed summary and version.
 */
using System;
using TorsaLin.Utilities;
using TorsaLin.API.Protocols;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.API.Protocols.Entitys
{
    public class URLCommandEntity : BaseTcpProtocolEntity, ITerminalInteractive
    {
        public URLCommandEntity()
        {
            // The base constructor runs first, so this value replaces any sequence it set.
            this.MSGSEQ = 0x7D0;
        }

        /// <summary>
        /// 终端编号
        /// </summary>
        private uint terminalCode;
        public uint TerminalCode
        {
            get { return terminalCode; }
            set { terminalCode = value; }
        }

        /// <summary>
        /// 文件类型 0终端更新程序;1通用文件下载程序；2文件上传程序
        /// </summary>
        private ushort type;

        /// <summary>
        /// 文件类型 0终端更新程序;1通用文件下载程序；2文件上传程序
        /// </summary>
        public ushort Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// url
        /// </summary>
        private string url;

        public string URL
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// 用户名与密码是否有效
        /// </summary>
        private byte userNamePasswordIsValid;

        /// <summary>
        /// Nothing here ties this flag to UserName or Password; both are kept whatever its value.
        /// </summary>
        public byte UserNamePasswordIsValid
        {
            get { return userNamePasswordIsValid; }
            set { userNamePasswordIsValid = value; }
        }

        /// <summary>
        /// ftp协议访问 用户名
        /// </summary>
        private string userName;

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        /// <summary>
        /// ftp协议访问 密码
        /// </summary>
        private string password;

        public string Password
        {
            get { return password; }
            set { password = value; }
        }



        #region ITerminalInteractive 成员

        public string Summary
        {
            get { return "终端文件下载/上传/升级程序URL"; }
        }


        public double Ver
        {
            // Constant, so every instance reports the same version.
            get { return 2.01601250000E+007; }
        }

        /// <summary>
        /// Explicit implementation reading base.MSGSEQ, so interface callers see the constructor's
        /// value and no separate copy exists.
        /// </summary>
        ushort ITerminalInteractive.MSGSEQ
        {
            get { return base.MSGSEQ; }
        }

        #endregion
    }
}
