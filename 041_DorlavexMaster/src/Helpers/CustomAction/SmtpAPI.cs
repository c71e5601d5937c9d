/*
 * Exposes e-mail sending to custom actions by forwarding every call unchanged to an SmtpSender
 * built from the master context's SMTP settings.
 */
using Dorlavex.SharedModels.CustomActions;
using Shared.Email;
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.CustomAction
{
    public class SmtpAPI : ISmtpAPI
    {
        private SmtpSender SmtpHelper { get; set; }

        public SmtpAPI(MasterContext master)
        {
            // One sender is created per SmtpAPI instance, from the settings the context holds at
            // construction.
            SmtpHelper = new SmtpSender(master.SmtpSettings);
        }

        public bool IsConfigured()
        {
            return SmtpHelper.IsConfigured();
        }

        public void Send(string emailAddress, string subject, string body, bool isHTML = true, List<string> attachments = null)
            => SmtpHelper.Send(emailAddress, subject, body, isHTML, attachments);

        /// <summary>
        /// Works like the single-address overload, but takes a list of recipients.
        /// </summary>
        public void Send(List<string> recipients, string subject, string body, bool isHTML = true, List<string> attachments = null)
            => SmtpHelper.Send(recipients, subject, body, isHTML, attachments);
    }
}
