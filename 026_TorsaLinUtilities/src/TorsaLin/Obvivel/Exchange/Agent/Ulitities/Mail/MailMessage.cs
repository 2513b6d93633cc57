/*
 * Serializable container for one mail: a sender, To and Cc lists of MailUser, a title and a body.
 * The constructor starts both lists empty so callers can add recipients directly. From, Title and
 * Body stay null until set. It is the argument type of MailHelper.Send.
 */
using System;
using System.Collections.Generic;

namespace torsaLin.Obvivel.Exchange.Agent.Ulitities.Mail
{
    /// <summary>
    /// 邮件类
    /// </summary>
    [Serializable]
    public class MailMessage
    {
        /// <summary>
        /// Both lists are created here, but the setters accept null, so a list replaced later with
        /// null must be checked before adding to it.
        /// </summary>
        public MailMessage()
        {
            To = new List<MailUser>();
            Cc = new List<MailUser>();
        }

        private MailUser _from;
        /// <summary>
        /// 发送者
        /// </summary>
        public MailUser From
        {
            get { return _from; }
            set { _from = value; }
        }

        private List<MailUser> _to;
        /// <summary>
        /// 邮件接收者[可多个]
        /// </summary>
        public List<MailUser> To
        {
            get { return _to; }
            set { _to = value; }
        }

        private List<MailUser> _cc;
        /// <summary>
        /// 邮件接收者Copy[可多个]
        /// </summary>
        public List<MailUser> Cc
        {
            get { return _cc; }
            set { _cc = value; }
        }

        private string _title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        private string _body;
        /// <summary>
        /// 正文
        /// </summary>
        public string Body
        {
            get { return _body; }
            set { _body = value; }
        }
    }
}
