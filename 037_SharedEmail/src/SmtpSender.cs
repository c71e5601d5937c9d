/*
 * Sends SmtpMessage objects synchronously through MailKit or System.Net.Mail, picking the library
 * on each send from UseLegacySmtpLibrary. The string overloads build a message with a new
 * SmtpMessageFactory over the same settings, so the configured From and Reply-To details apply.
 * They then call Send(SmtpMessage), which checks the configuration and the required addresses
 * before choosing a library. Each send opens, uses and disposes its own client.
 */
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System;

namespace Shared.Email
{
    /// <summary>
    /// Send message as a system account 
    /// </summary>
    public class SmtpSender : ISmtpSender
    {
        public SmtpSender(ISmtpSettings smtpSettings)
        {
            this.SmtpSettings = smtpSettings;
        }

        private ISmtpSettings SmtpSettings { get; }

        /// <summary>
        /// Only Server is checked; Port must still be set, because both send paths read Port.Value.
        /// </summary>
        public bool IsConfigured()
        {
            return !string.IsNullOrEmpty(this.SmtpSettings.Server);
        }

        public void Send(string to, string subject, string body, bool isHTML = true, List<string> attachmentsPaths = null)
        {
            this.Send(new List<string>() { to }, subject, body, isHTML, attachmentsPaths);
        }

        public void Send(List<string> to, string subject, string body, bool isHTML = true, List<string> attachmentsPaths = null)
        {
            var message = new SmtpMessageFactory(SmtpSettings).CreateMessage(to, subject, body, isHTML, attachmentsPaths);
            this.Send(message);

        }

        public void Send(SmtpMessage message)
        {
            // With no server set, the message is dropped without any error.
            if (!IsConfigured())
            {
                return;
            }

            // Messages made by SmtpMessageFactory have From and Reply-To entries only when the
            // settings supply them, so missing settings make these checks throw.
            if (!message.From.Any())
            {
                throw new Exception("Email must have from address.");
            }

            if (!message.ReplyTo.Any())
            {
                throw new Exception("Email must have reply to address.");
            }

            if (this.SmtpSettings.UseLegacySmtpLibrary)
            {
                this.Send_SystemNet(message);
            }
            else
            {
                this.Send_MailKit(message);
            }
        }

        private void Send_MailKit(SmtpMessage message)
        {
            using (var client = new MailKit.Net.Smtp.SmtpClient())
            {

                // International formatting lets MailKit send non-ASCII addresses when the server
                // supports SMTPUTF8.
                var formatOptions = new FormatOptions()
                {
                    International = true
                };

                // Ssl false means no TLS at all; Ssl true leaves it to MailKit to choose implicit
                // TLS or STARTTLS from the port and the server's capabilities.
                SecureSocketOptions options = SecureSocketOptions.None;
                if (this.SmtpSettings.Ssl)
                {
                    options = SecureSocketOptions.Auto;
                }

                //be a nice boy and give mail server enough time to get back to us
                client.Timeout = (int)TimeSpan.FromMinutes(5).TotalMilliseconds;
                // Connect, optional authenticate, send and disconnect must run in this order on
                // one client; Disconnect(true) sends QUIT before closing.
                client.Connect(this.SmtpSettings.Server, this.SmtpSettings.Port.Value, options);
                // Authentication depends only on a non-blank Password; Username is passed as it
                // is.
                if (!string.IsNullOrWhiteSpace(this.SmtpSettings.Password))
                {
                    client.Authenticate(this.SmtpSettings.Username, this.SmtpSettings.Password);
                }
                client.Send(formatOptions, message.ToMailKitMessage());
                client.Disconnect(true);
            }
        }

        private void Send_SystemNet(SmtpMessage message)
        {
            using (var client = new System.Net.Mail.SmtpClient(this.SmtpSettings.Server, this.SmtpSettings.Port.Value))
            {
                client.EnableSsl = this.SmtpSettings.Ssl;
                // International delivery allows non-ASCII addresses, matching the MailKit path.
                client.DeliveryFormat = System.Net.Mail.SmtpDeliveryFormat.International;

                // A missing username or password falls back to the default credentials of the
                // running process.
                if (string.IsNullOrEmpty(this.SmtpSettings.Username) || string.IsNullOrEmpty(this.SmtpSettings.Password))
                {
                    client.UseDefaultCredentials = true;
                }
                else
                {
                    client.Credentials = new NetworkCredential(this.SmtpSettings.Username, this.SmtpSettings.Password);
                }
                // 5 minutes is 300000 milliseconds, the same timeout as the MailKit path.
                client.Timeout = (int)TimeSpan.FromMinutes(5).TotalMilliseconds;
                client.Send(message.ToSystemNetMessage());
            }
        }
    }
}
