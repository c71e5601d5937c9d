using System.Collections.Generic;
using System.Net;
using Dorlavex.Master.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Email;
using Shared.Email.StandardEmails.Models;

namespace Dorlavex.UserEmails
{
    public partial class SendEmailSignInDetails
    {
        /// <summary>
        /// Wraps one body (username or password) in the notification layout and sends it to the
        /// user's email address, with a plain-text copy stripped from the HTML.
        /// </summary>
        private void SendNotificationEmail<T>(T user, string emailMessageBodyHtml) where T : IUserModel
        {
            var subject = Language.DorlavexSignInDetails;

            var emailerFriendlyMessage = TemplateFactory.CreateNotificationEmailTemplate().Execute(new EmailNotificationModel
            {
                Title = subject,
                Greeting = null,
                Message = emailMessageBodyHtml,
                LogoLink = StaticAssetsProvider.GetEmailLogoUrl()
            });

            var emailMessageBodyPlainText = WebUtility.HtmlDecode(StripHtmlTags.ForEmail(emailMessageBodyHtml));

            SendMail(SmtpMessageFactory.CreateMessage(
                new List<string>() { user.Email },
                subject,
                emailerFriendlyMessage,
                emailMessageBodyPlainText));
        }
    }
}
