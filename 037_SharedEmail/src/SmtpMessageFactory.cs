/*
 * Builds SmtpMessage objects from the configured settings and the call arguments. Every overload
 * ends in the recipient-list overload that takes separate HTML and plain text bodies. That
 * overload starts from the parameterless CreateMessage, so configured From and Reply-To details
 * are applied before anything else. The single-body overloads derive the plain text from HTML
 * through StripHtmlTags. The single-recipient and open-recipient overloads only wrap their
 * recipient in a list or pass an empty one.
 */
using MimeKit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Shared.Email
{
    /// <summary>
    /// Create SMTP email message
    /// </summary>
    public class SmtpMessageFactory : ISmtpMessageFactory
    {
        private readonly ISmtpSettings _smtpSettings;

        public SmtpMessageFactory(ISmtpSettings smtpSettings)
        {
            this._smtpSettings = smtpSettings;
        }

        /// <summary>
        /// Adds a From entry only when the settings report from details, and a Reply-To entry only
        /// when they report reply-to details. Otherwise the lists stay empty, which SmtpSender.Send
        /// rejects.
        /// </summary>
        public SmtpMessage CreateMessage()
        {
            SmtpMessage message = new SmtpMessage();
            if (_smtpSettings.HasFromDetails)
            {
                message.From.Add(new SmtpAddress(_smtpSettings.FromName, _smtpSettings.FromAddress));
            }
            if (_smtpSettings.HasReplyToDetails)
            {
                message.ReplyTo.Add(new SmtpAddress(_smtpSettings.ReplyToName, _smtpSettings.ReplyToAddress));
            }
            return message;
        }

        public SmtpMessage CreateMessage(string to
            , string subject
            , string body
            , bool isHTML = true
            , List<string> attachmentsPaths = null
            , string replyToName = null
            , string replyToAddress = null)
        {
            return this.CreateMessage(new List<string>() { to }, subject, body, isHTML, attachmentsPaths, replyToName, replyToAddress);
        }




        public SmtpMessage CreateMessage(List<string> recipients
            , string subject
            , string body
            , bool isHTML = true
            , List<string> attachmentsPaths = null
            , string replyToName = null
            , string replyToAddress = null)
        {
            string htmlBody = null;
            string plainTextBody = null;

            // A null or whitespace body leaves both bodies null. HTML is stripped of tags, then
            // decoded, then trimmed. For example, "<p>A &amp; B</p>" strips to "A &amp; B\n",
            // decodes to "A & B\n" and trims to "A & B". Decoding after stripping keeps an encoded
            // "&lt;" from being removed as a tag.
            if (!string.IsNullOrWhiteSpace(body))
            {
                if (isHTML)
                {
                    htmlBody = body;
                    plainTextBody = StripHtmlTags.ForEmail(body);
                    plainTextBody = WebUtility.HtmlDecode(plainTextBody);
                    plainTextBody = plainTextBody.Trim();
                }
                else
                {
                    plainTextBody = body;
                }
            }

            return this.CreateMessage(recipients, subject, htmlBody, plainTextBody, attachmentsPaths, replyToName, replyToAddress);
        }

        public SmtpMessage CreateOpenRecipientMessage(string subject
            , string body
            , bool isHTML = true
            , List<string> attachmentsPaths = null
            , string replyToName = null
            , string replyToAddress = null)
        {
            return this.CreateMessage(new List<string>(), subject, body, isHTML, attachmentsPaths, replyToName, replyToAddress);
        }

        public SmtpMessage CreateMessage(System.Collections.Generic.List<string> recipients
            , string subject
            , string htmlBody
            , string plainTextBody
            , List<string> attachmentsPaths = null
            , string replyToName = null
            , string replyToAddress = null)
        {
            var message = this.CreateMessage();
            // The extra Reply-To is added only when both name and address are non-blank, and it
            // goes after any configured one. For example, an address given without a name adds
            // nothing.
            if (!string.IsNullOrWhiteSpace(replyToName) && !string.IsNullOrWhiteSpace(replyToAddress))
            {
                message.ReplyTo.Add(new SmtpAddress(replyToName, replyToAddress));
            }

            // recipients must not be null, since foreach over null throws; an empty list gives a
            // message with no To addresses.
            foreach (var recipient in recipients)
            {
                message.To.Add(new SmtpAddress(recipient));
            }
            message.Subject = subject;
            message.HtmlBody = htmlBody;
            message.TextBody = plainTextBody;
            // Each path becomes a path-based SmtpAttachment; the file is opened only later, during
            // conversion for sending.
            if (attachmentsPaths != null)
            {
                message.Attachments.AddRange(attachmentsPaths.Select(ap => new SmtpAttachment(ap)));
            }

            return message;
        }

        public SmtpMessage CreateMessage(string recipient
            , string subject
            , string htmlBody
            , string plainTextBody
            , List<string> attachmentsPaths = null
            , string replyToName = null
            , string replyToAddress = null)
        {
            return this.CreateMessage(new List<string>() { recipient }, subject, htmlBody, plainTextBody, attachmentsPaths, replyToName, replyToAddress);
        }
    }
}
