/*
 * Declares a static Send entry point that takes a MailMessage.
 */
namespace torsaLin.Obvivel.Exchange.Agent.Ulitities.Mail
{
    public static class MailHelper
    {
        public static void Send(MailMessage message)
        {

        }
    }
}
