/*
 * Subclasses SendEmailSignInDetails to capture messages in memory, and feeds it faked SMTP
 * settings, custom body templates, a logo URL and an application URL. Send should produce a
 * username email and, for a non-blank password, a password email after it, both to the user with
 * the same subject. Placeholders in custom bodies are filled with the display name, link, trimmed
 * username and password. They are HTML-encoded in the HTML body and left plain in the text body.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.App;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Tests.Web;
using Dorlavex.UserEmails;
using Shared.App;
using Shared.Email;
using Shared.Email.StandardEmails.Templating;
using Shared.Logging.Logger.ApplicationErrors;
using Xunit;

namespace Dorlavex.Tests.WebCore
{
    /// <summary>
    /// The sign in details emails: a username email, then a password email when there is a password.
    /// </summary>
    public class SendEmailSignInDetailsTests
    {
        /// <summary>
        /// Only SendMail is overridden; the rest of the base class runs as written.
        /// </summary>
        private sealed class CapturingSendEmailSignInDetails : SendEmailSignInDetails
        {
            public CapturingSendEmailSignInDetails(ISmtpMessageFactory factory, ISystemSettingRepository settings)
                : base(new Fake<ISmtpSender>().Object,
                       new Fake<IApplicationErrorLogger>().Object,
                       factory,
                       settings,
                       new Fake<IStaticAssetsProvider>().On("GetEmailLogoUrl", _ => "http://127.0.0.1/logo.png").Object,
                       new Fake<IApplicationUrlProvider>().On("get_ApplicationUrl", _ => "http://127.0.0.1/").Object,
                       new DefaultTemplateFactory())
            {
            }

            public List<SmtpMessage> Sent { get; } = new List<SmtpMessage>();

            /// <summary>
            /// Messages are appended in the order Send produces them, which the tests rely on to
            /// tell the username email from the password email.
            /// </summary>
            protected override void SendMail(SmtpMessage message) => Sent.Add(message);
        }

        private static CapturingSendEmailSignInDetails Create(string customUsernameBody = null, string customPasswordBody = null)
        {
            // No from or reply-to details are set, so the factory builds messages without them.
            var smtpSettings = new Fake<ISmtpSettings>()
                .On("get_HasFromDetails", _ => false)
                .On("get_HasReplyToDetails", _ => false);
            var settings = new Fake<ISystemSettingRepository>()
                .On("get_Send_Details_Username_Email_Body", _ => customUsernameBody)
                .On("get_Send_Details_Password_Email_Body", _ => customPasswordBody);
            return new CapturingSendEmailSignInDetails(new SmtpMessageFactory(smtpSettings.Object), settings.Object);
        }

        /// <summary>
        /// The padded username and the angle brackets in the name test trimming and HTML encoding.
        /// </summary>
        private static User Ann() => new User { Username = " ann ", Name = "Ann <A>", Email = "ann@example.test", Language = "en-GB" };

        [Fact]
        public void With_a_password_the_username_and_then_the_password_are_sent_to_the_user()
        {
            var sender = Create(customPasswordBody: "{{displayname}}: {{password}}");

            sender.Send(Ann(), "p&ss");

            Assert.Equal(2, sender.Sent.Count);
            Assert.All(sender.Sent, m => Assert.Equal("ann@example.test", m.To.Single().Address));
            Assert.All(sender.Sent, m => Assert.Equal(Language.DorlavexSignInDetails, m.Subject));
            Assert.Contains("ann", sender.Sent[0].HtmlBody);
            // The encoded password must not appear in the first, username-only email.
            Assert.DoesNotContain("p&amp;ss", sender.Sent[0].HtmlBody);
            Assert.Contains("Ann &lt;A&gt;: p&amp;ss", sender.Sent[1].HtmlBody);
            Assert.Contains("Ann <A>: p&ss", sender.Sent[1].TextBody);
        }

        /// <summary>
        /// A whitespace-only password is treated the same as no password.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("  ")]
        public void Without_a_password_only_the_username_email_is_sent(string password)
        {
            var sender = Create();

            sender.Send(Ann(), password);

            Assert.Single(sender.Sent);
        }

        [Fact]
        public void A_custom_username_body_gets_the_encoded_display_name_link_and_trimmed_username()
        {
            var sender = Create("{{displayname}}|{{link}}|{{username}}");

            sender.Send(Ann(), null);

            // The link is the faked application URL, and the username has lost its padding.
            Assert.Contains("Ann &lt;A&gt;|http://127.0.0.1/|ann", sender.Sent.Single().HtmlBody);
            Assert.Contains("Ann <A>|http://127.0.0.1/|ann", sender.Sent.Single().TextBody);
        }
    }
}
