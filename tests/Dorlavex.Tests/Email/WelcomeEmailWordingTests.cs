/*
 * Renders the welcome-password body and both welcome-username variants from one
 * DefaultTemplateFactory. It checks that the password body keeps the literal {{password}}
 * placeholder and that each username variant carries its own wording.
 */
using Shared.Email.StandardEmails.Models;
using Shared.Email.StandardEmails.Templating;
using Xunit;

namespace Dorlavex.Tests.Email
{
    public class WelcomeEmailWordingTests
    {
        [Fact]
        public void The_password_email_keeps_the_placeholder_the_sender_fills_in_and_the_username_emails_have_wording()
        {
            var factory = new DefaultTemplateFactory();

            var passwordBody = factory.CreateWelcomePasswordEmailMessageTemplate().Execute(new WelcomePasswordMessageModel { Password = "x" });
            var withPassword = factory.CreateWelcomeUsernameEmailMessageTemplate().Execute(new WelcomeUsernameMessageModel { Username = "ann", Link = "https://app.test/", HasPassword = true });
            var withoutPassword = factory.CreateWelcomeUsernameEmailMessageTemplate().Execute(new WelcomeUsernameMessageModel { Username = "ann", Link = "https://app.test/", HasPassword = false });

            // The model's Password is "x", yet the body must still hold the placeholder, so the
            // template does not write the password into the text.
            Assert.Contains("password is: {{password}}", passwordBody);
            Assert.Contains("ann, your", withPassword);
            Assert.Contains("separate email", withPassword);
            Assert.Contains("Sign in with your username", withoutPassword);
        }
    }
}
