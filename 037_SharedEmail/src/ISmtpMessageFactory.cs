/*
 * Declares the ways to build an SmtpMessage. One builds an empty message that carries only the
 * configured sender details. The others fill in one or more recipients, a subject, a body or
 * separate HTML and plain text bodies, attachment file paths, and an optional extra reply-to name
 * and address.
 */
using System.Collections.Generic;

namespace Shared.Email
{
    public interface ISmtpMessageFactory
    {
        SmtpMessage CreateMessage();
        SmtpMessage CreateMessage(List<string> recipients, string subject, string body, bool isHTML = true, List<string> attachmentsPaths = null, string replyToName = null, string replyToAddress = null);
        SmtpMessage CreateMessage(string to, string subject, string body, bool isHTML = true, List<string> attachmentsPaths = null, string replyToName = null, string replyToAddress = null);
        /// <summary>
        /// Builds a message with an empty To list, so the caller adds the recipients later.
        /// </summary>
        SmtpMessage CreateOpenRecipientMessage(string subject, string body, bool isHTML = true, List<string> attachmentsPaths = null, string replyToName = null, string replyToAddress = null);
        /// <summary>
        /// Takes the HTML and plain text bodies as given, instead of deriving one body from the
        /// other.
        /// </summary>
        SmtpMessage CreateMessage(System.Collections.Generic.List<string> recipients, string subject, string htmlBody, string plainTextBody, List<string> attachmentsPaths = null, string replyToName = null, string replyToAddress = null);
        SmtpMessage CreateMessage(string recipient, string subject, string htmlBody, string plainTextBody, List<string> attachmentsPaths = null, string replyToName = null, string replyToAddress = null);
    }
}
