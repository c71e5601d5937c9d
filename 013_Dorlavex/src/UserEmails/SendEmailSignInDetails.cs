/*
 * Emails a user their sign-in details in the user's language: first a message carrying the
 * username and application link, then, only when a non-blank password is supplied, a second
 * message carrying the password. Each body is taken from a system setting when that setting is
 * non-blank, otherwise rendered from a template built by the template factory. The
 * {{displayname}}, {{link}}, {{username}} and {{password}} placeholders are then replaced in
 * whichever text was chosen. The results go to the base class's SendNotificationEmail.
 */
using System.Net;
using Dorlavex.App;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.MultiLingual.LanguageResources;
using Shared;
using Shared.App;
using Shared.Email;
using Shared.Email.StandardEmails;
using Shared.Email.StandardEmails.Models;
using Shared.Email.StandardEmails.Templating;
using Shared.Extensions;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Models;

namespace Dorlavex.UserEmails
{
    public partial class SendEmailSignInDetails : StandardEmailBase, ISendEmailSignInDetails
    {
        public SendEmailSignInDetails(
            ISmtpSender smtpSender,
            IApplicationErrorLogger logErrorLogger,
            ISmtpMessageFactory smtpMessageFactory,
            ISystemSettingRepository systemSettingRepository,
            IStaticAssetsProvider staticAssetsProvider,
            IApplicationUrlProvider applicationUrlProvider,
            ITemplateFactory templateFactory)
            : base(smtpSender, logErrorLogger)
        {
            SmtpMessageFactory = smtpMessageFactory;
            SystemSettingRepository = systemSettingRepository;
            StaticAssetsProvider = staticAssetsProvider;
            ApplicationUrlProvider = applicationUrlProvider;
            TemplateFactory = templateFactory;
        }

        private ISmtpMessageFactory SmtpMessageFactory { get; }
        private ISystemSettingRepository SystemSettingRepository { get; }
        private IStaticAssetsProvider StaticAssetsProvider { get; }
        private IApplicationUrlProvider ApplicationUrlProvider { get; }
        private ITemplateFactory TemplateFactory { get; }

        /// <summary>
        /// Sends an email with sign in details; if no password, send username only
        /// </summary>
        public void Send<T>(T user, string password)
            where T : IUserModel, IHasLanguage
        {
            // Body creation and sending both run inside this culture scope, so any
            // culture-dependent text, such as the fallback display name, is produced in the user's
            // language.
            using (CultureContext.AsCulture(user.Language.GetImplementedCulture()))
            {
                // A whitespace-only password counts as no password, and this flag also tells the
                // username template whether a password email will follow.
                var hasPassword = !string.IsNullOrWhiteSpace(password);

                var usernameEmailBody = CreateDetailsUsernameEmailBody(user, hasPassword);
                // The username email is sent even when no password email follows.
                SendNotificationEmail(user, usernameEmailBody);

                // can't do anything if password is empty
                if (!hasPassword)
                {
                    // Returning here still disposes the culture scope because it is inside the
                    // using block.
                    return;
                }

                var passwordEmailBody = CreateDetailsPasswordEmailBody(user, password);
                SendNotificationEmail(user, passwordEmailBody);
            }
        }

        private string CreateDetailsUsernameEmailBody<T>(T user, bool hasPassword) where T : IUserModel
        {
            // Replacements apply to both the setting text and the template output. The username is
            // trimmed and HTML-encoded, so " a<b " becomes "a&lt;b", while the link is inserted as
            // is.
            return GetDetailsUsernameEmailBodyFromSettingOrDefault(user, hasPassword)
                .Replace("{{displayname}}", GetDisplayName(user))
                .Replace("{{link}}", ApplicationUrlProvider.ApplicationUrl)
                .Replace("{{username}}", WebUtility.HtmlEncode(user.Username.Trim()));
        }

        private string GetDetailsUsernameEmailBodyFromSettingOrDefault<T>(T user, bool hasPassword) where T : IUserModel
        {
            // A non-blank setting always wins; the template model receives the raw, untrimmed
            // username rather than the encoded one.
            return string.IsNullOrWhiteSpace(SystemSettingRepository.Send_Details_Username_Email_Body)
                ? TemplateFactory.CreateWelcomeUsernameEmailMessageTemplate().Execute(new WelcomeUsernameMessageModel
                {
                    Link = ApplicationUrlProvider.ApplicationUrl,
                    Username = user.Username,
                    HasPassword = hasPassword
                })
                : SystemSettingRepository.Send_Details_Username_Email_Body;
        }

        private string CreateDetailsPasswordEmailBody<T>(T user, string password) where T : IUserModel
        {
            // The password is HTML-encoded but not trimmed, so its surrounding spaces are kept.
            return GetDetailsPasswordEmailBodyFromSettingsOrDefault(password)
                 .Replace("{{displayname}}", GetDisplayName(user))
                 .Replace("{{password}}", WebUtility.HtmlEncode(password));
        }

        private string GetDetailsPasswordEmailBodyFromSettingsOrDefault(string password)
        {
            return string.IsNullOrWhiteSpace(SystemSettingRepository.Send_Details_Password_Email_Body)
                ? TemplateFactory.CreateWelcomePasswordEmailMessageTemplate()
                    .Execute(new WelcomePasswordMessageModel { Password = password })
                : SystemSettingRepository.Send_Details_Password_Email_Body;
        }

        private string GetDisplayName<T>(T user) where T : IUserModel
        {
            // A blank name falls back to the localized User text; otherwise the name is trimmed
            // and encoded, so "  Ann " becomes "Ann".
            return string.IsNullOrWhiteSpace(user.Name)
                ? Language.User
                : WebUtility.HtmlEncode(user.Name.Trim());
        }

        /// <summary>
        /// Forwards to the base SendMail; being virtual, a subclass can override it.
        /// </summary>
        protected virtual void SendMail(SmtpMessage message)
        {
            base.SendMail(message);
        }
    }
}
