/*
 * Declares sending of a ready SmtpMessage, or of recipients, a subject and a body, plus a check
 * for whether sending is set up at all.
 */
using System.Collections.Generic;

namespace Shared.Email
{
    /// <summary>
    /// Send message as a system account 
    /// </summary>
    public interface ISmtpSender
    {
        bool IsConfigured();

        void Send(List<string> to, string subject, string body, bool isHTML = true, List<string> attachmentsPaths = null);

        void Send(SmtpMessage message);
        void Send(string to, string subject, string body, bool isHTML = true, List<string> attachmentsPaths = null);
    }
}
