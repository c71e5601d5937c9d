/*
 * Tests the shared email code end to end over a real socket. A notification template renders HTML,
 * SmtpMessageFactory wraps it in a message, and SmtpSender delivers it to an in-process
 * LocalSmtpServer. The test then checks both the SMTP envelope commands and the parsed MIME
 * message. Other tests render the welcome template, check which settings make Send throw and with
 * what message, and check that StandardEmailBase reports a failed send to its
 * IApplicationErrorLogger. Settings is a mutable ISmtpSettings whose defaults point at loopback
 * with sender and reply-to filled in, so each test only clears the field it exercises.
 */
using System;
using System.Linq;
using System.Threading;
using Shared.Email;
using Shared.Email.StandardEmails;
using Shared.Email.StandardEmails.Models;
using Shared.Email.StandardEmails.Templating;
using Shared.Logging.Logger.ApplicationErrors;
using Xunit;

namespace Dorlavex.Tests.Email
{
    public class EmailTests
    {
        /// <summary>
        /// The three flags are computed from the current property values on every read. Clearing
        /// Server, FromAddress or ReplyToAddress in an initializer therefore flips IsValid,
        /// HasFromDetails or HasReplyToDetails.
        /// </summary>
        private class Settings : ISmtpSettings
        {
            public string FromAddress { get; set; } = "reports@dorlavex.test";
            public string FromName { get; set; } = "Dorlavex Reports";
            public bool HasFromDetails => !string.IsNullOrWhiteSpace(FromAddress);
            public bool HasReplyToDetails => !string.IsNullOrWhiteSpace(ReplyToAddress);
            public bool IsValid => !string.IsNullOrWhiteSpace(Server);
            public string Password { get; set; }
            public int? Port { get; set; }
            public string ReplyToAddress { get; set; } = "support@dorlavex.test";
            public string ReplyToName { get; set; } = "Support";
            public string Server { get; set; } = "127.0.0.1";
            public bool Ssl { get; set; }
            public bool UseLegacySmtpLibrary { get; set; }
            public string Username { get; set; }
        }

        [Fact]
        public void ANotificationIsComposedAndSentThroughTheConfiguredServer()
        {
            using (var server = new LocalSmtpServer())
            {
                // The port comes from the listener, which bound port 0 and so got a free port from
                // the operating system.
                var settings = new Settings { Port = server.Port };
                // Title carries a raw "&" while Message is already HTML. The assertions below
                // expect the title encoded as "&amp;" and the message inserted unchanged.
                var html = new DefaultTemplateFactory().CreateNotificationEmailTemplate().Execute(new EmailNotificationModel
                {
                    Title = "Sales & margin",
                    Message = "<p>Your report &amp; chart are attached.</p>",
                });
                var message = new SmtpMessageFactory(settings).CreateMessage("anna@customer.test", "Weekly report", html);

                new SmtpSender(settings).Send(message);

                // This blocks for up to 30 seconds until the server's single session has ended,
                // which happens after QUIT or when the client closes.
                var (commands, received) = server.Received();
                // The recipient is checked on the RCPT TO envelope command, not on a header.
                Assert.Contains(commands, c => c.StartsWith("RCPT TO:<anna@customer.test>"));
                Assert.Equal("Weekly report", received.Subject);
                Assert.Equal("Dorlavex Reports", received.From.Mailboxes.Single().Name);
                Assert.Equal("support@dorlavex.test", received.ReplyTo.Mailboxes.Single().Address);
                Assert.Contains("<h2>Sales &amp; margin</h2>", received.HtmlBody);
                Assert.Contains("<p>Your report &amp; chart are attached.</p>", received.HtmlBody);
                // The text alternative is the body's text with tags stripped and entities decoded.
                Assert.StartsWith("Sales & margin", received.TextBody.Trim());
                Assert.Contains("Your report & chart are attached.", received.TextBody);
                // The text alternative must hold no markup at all.
                Assert.DoesNotContain("<", received.TextBody);
            }
        }

        /// <summary>
        /// With a password the body is expected to reference the signature image. Without one, the
        /// link must appear as an anchor whose href and text are both the link.
        /// </summary>
        [Theory]
        [InlineData(true, "signature_2.jpg")]
        [InlineData(false, "href=\"https://app.test/\">https://app.test/</a>")]
        public void TheWelcomeTemplatePicksItsWordingByPassword(bool hasPassword, string expected)
        {
            var body = new DefaultTemplateFactory().CreateWelcomeUsernameEmailMessageTemplate().Execute(
                new WelcomeUsernameMessageModel { Username = "a<b", Link = "https://app.test/", HasPassword = hasPassword });
            // The username "a<b" must come out HTML-encoded and followed by ", " in both wordings.
            Assert.Contains("a&lt;b, ", body);
            Assert.Contains(expected, body);
        }

        /// <summary>
        /// The first case expects no exception: with Server null, Send returns quietly. The other
        /// two expect the exact validation message for the absent sender or reply-to address.
        /// </summary>
        [Theory]
        [InlineData(null, "x@test", "r@test", null)]
        [InlineData("127.0.0.1", null, "r@test", "Email must have from address.")]
        [InlineData("127.0.0.1", "x@test", null, "Email must have reply to address.")]
        public void SendingNeedsAServerASenderAndAReplyTo(string server, string from, string replyTo, string error)
        {
            // Port 9 on this machine has no listener: reaching the connection would fail differently.
            var settings = new Settings { Server = server, Port = 9, FromAddress = from, ReplyToAddress = replyTo };
            var message = new SmtpMessageFactory(settings).CreateMessage("a@test", "s", "b");
            var thrown = Record.Exception(() => new SmtpSender(settings).Send(message));
            // Record.Exception returns null when nothing is thrown, so thrown?.Message compares
            // null against the null expected in the first case.
            Assert.Equal(error, thrown?.Message);
        }

        /// <summary>
        /// Only LogException records anything. Every other overload ignores its input and returns
        /// null.
        /// </summary>
        private class Logger : IApplicationErrorLogger
        {
            /// <summary>
            /// Set inside LogException, so the test can wait for logging rather than check right
            /// after Send returns.
            /// </summary>
            public readonly ManualResetEventSlim Logged = new ManualResetEventSlim();
            public Exception Exception;
            public int? LogException(Exception exception, string type = "EXCEPTION", string url = null, string browser = null) { Exception = exception; Logged.Set(); return 1; }
            public int? LogError(string detail, string type = "ERROR", string url = null, string browser = null) => null;
            public int? Log(Exception exception, string additionalDetail, string url = null, string browser = null) => null;
            public int? Log(string detail, string type = "ERROR", string url = null, string browser = null) => null;
            public void Log(Exception exception, string additionalDetail) { }
        }

        /// <summary>
        /// Exposes the protected SendMail of StandardEmailBase so the test can drive it directly.
        /// </summary>
        private class StandardEmail : StandardEmailBase
        {
            public StandardEmail(ISmtpSender sender, IApplicationErrorLogger logger) : base(sender, logger) { }
            public void Send(SmtpMessage message) => SendMail(message);
        }

        [Fact]
        public void AStandardEmailThatFailsToSendIsLoggedNotThrown()
        {
            // Server keeps its default while FromAddress is cleared. SmtpSender therefore fails on
            // the sender check, and the port-9 connection is never what fails.
            var settings = new Settings { FromAddress = null, Port = 9 };
            var logger = new Logger();
            new StandardEmail(new SmtpSender(settings), logger).Send(new SmtpMessageFactory(settings).CreateMessage("a@test", "s", "b"));
            // Waiting up to 10 seconds on the event lets the test pass whether the failure is
            // logged on the calling thread or on another one.
            Assert.True(logger.Logged.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal("Email must have from address.", logger.Exception.Message);
        }
    }
}
