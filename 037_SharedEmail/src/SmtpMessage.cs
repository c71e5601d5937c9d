/*
 * A message that is independent of either mail library: a subject, HTML and text bodies, and lists
 * of From, Reply-To and To addresses and attachments. It is converted on demand to a MimeKit
 * MimeMessage or a System.Net.Mail MailMessage. The lists are get-only and start empty, so callers
 * fill them in place.
 */
using MailKit;
using System.Linq;
using MimeKit;
using NetKit = System.Net.Mail;

namespace Shared.Email
{
    public class SmtpMessage
    {
        public string HtmlBody { get; set; }
        public string Subject { get; set; }
        public string TextBody { get; set; }

        /// <summary>
        /// Carries every From address and both bodies; BodyBuilder combines HTML and text into
        /// alternative parts when both are set, and adds attachments alongside them.
        /// </summary>
        public MimeKit.MimeMessage ToMailKitMessage()
        {
            var message = new MimeMessage()
            {
                Subject = this.Subject
            };

            message.From.AddRange(From.Select(f => f.ToMailKitAddress()));
            message.ReplyTo.AddRange(ReplyTo.Select(f => f.ToMailKitAddress()));
            message.To.AddRange(To.Select(f => f.ToMailKitAddress()));
            var bodyBuilder = new BodyBuilder()
            {
                HtmlBody = this.HtmlBody,
                TextBody = this.TextBody
            };
            foreach (var attachment in Attachments)
            {
                bodyBuilder.Attachments.Add(attachment.ToMailKitAttachment());
            }
            message.Body = bodyBuilder.ToMessageBody();
            return message;
        }

        /// <summary>
        /// MailMessage has a single From, so only the first From entry is used, and an empty From
        /// list leaves From null.
        /// </summary>
        public System.Net.Mail.MailMessage ToSystemNetMessage()
        {
            var message = new NetKit.MailMessage()
            {
                Subject = this.Subject,
                From = From.FirstOrDefault()?.ToSystemNetAddress()
            };

            foreach (var a in ReplyTo)
            {
                message.ReplyToList.Add(a.ToSystemNetAddress());
            }
            foreach (var a in To)
            {
                message.To.Add(a.ToSystemNetAddress());
            }
            // Only one body is sent: HtmlBody as HTML when it has non-whitespace text, otherwise
            // TextBody as plain text. For example, an HtmlBody of "  " sends TextBody.
            message.IsBodyHtml = !string.IsNullOrWhiteSpace(this.HtmlBody);
            message.Body = message.IsBodyHtml ? this.HtmlBody : this.TextBody;
            foreach (var a in Attachments)
            {
                message.Attachments.Add(a.ToSystemNetAttachment());
            }
            return message;
        }

        /// <summary>
        /// Get-only lists created empty, so neither conversion has to handle a null list.
        /// </summary>
        public System.Collections.Generic.List<SmtpAttachment> Attachments { get; } = new System.Collections.Generic.List<SmtpAttachment>();
        public System.Collections.Generic.List<SmtpAddress> From { get; } = new System.Collections.Generic.List<SmtpAddress>();

        public System.Collections.Generic.List<SmtpAddress> ReplyTo { get; } = new System.Collections.Generic.List<SmtpAddress>();

        public System.Collections.Generic.List<SmtpAddress> To { get; } = new System.Collections.Generic.List<SmtpAddress>();

    }
}
