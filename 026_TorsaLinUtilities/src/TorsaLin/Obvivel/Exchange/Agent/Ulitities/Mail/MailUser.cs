/*
 * Serializable pair of display name and address for one mail participant; MailMessage uses it for
 * the sender and for each entry of its To and Cc lists.
 */
using System;

namespace torsaLin.Obvivel.Exchange.Agent.Ulitities.Mail
{
    [Serializable]
    public class MailUser
    {
        private string _displayName;
        /// <summary>
        /// 收件人的姓名
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        private string _emailAddress;
        /// <summary>
        /// 收件人邮箱
        /// </summary>
        public string EmailAddress
        {
            get { return _emailAddress; }
            set { _emailAddress = value; }
        }
    }
}
