using System.Collections.Generic;
using System.Net;
using Dorlavex.Master.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Shared;
using Shared.Email;
using Shared.Email.StandardEmails.Models;

namespace Dorlavex.UserEmails
{
    public partial class SendEmailSignInDetails
    {
        /// <summary>
        /// Wraps one sign in details body in the notification template and sends it to the user's
        /// email address, with a plain text copy of the body.
        /// </summary>
        private void SendNotificationEmail<T>(T user, string emailBody) where T : IUserModel
        {
            var subject = Language.DorlavexSignInDetails;

            var htmlBody = TemplateFactory.CreateNotificationEmailTemplate().Execute(new EmailNotificationModel
            {
                Title = subject,
                Greeting = null,
                Message = emailBody,
                LogoLink = StaticAssetsProvider.GetEmailLogoUrl()
            });

            var plainTextBody = WebUtility.HtmlDecode(StripHtmlTags.ForEmail(emailBody));

            SmtpMessage email = SmtpMessageFactory.CreateMessage(
                new List<string> { user.Email },
                subject,
                htmlBody,
                plainTextBody);

            SendMail(email);
        }
    }
}
