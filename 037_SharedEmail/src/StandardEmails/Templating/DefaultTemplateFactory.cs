/*
 * Creates a DefaultTemplate for each standard email kind from the matching text in Messages, typed
 * to the model that fills it. Each call returns a new template with its own context.
 */
using Shared.Email.StandardEmails.Models;
using Shared.Email.Templates;

namespace Shared.Email.StandardEmails.Templating
{
    public class DefaultTemplateFactory : ITemplateFactory
    {
        public ITemplate<WelcomeUsernameMessageModel> CreateWelcomeUsernameEmailMessageTemplate()
        {
            return CreateTemplateFromString<WelcomeUsernameMessageModel>(Messages.WelcomeUsernameEmailBody);
        }
        
        public ITemplate<WelcomePasswordMessageModel> CreateWelcomePasswordEmailMessageTemplate()
        {
            return CreateTemplateFromString<WelcomePasswordMessageModel>(Messages.WelcomePasswordEmailBody);
        }
        
        public ITemplate<EmailNotificationModel> CreateNotificationEmailTemplate()
        {
            return CreateTemplateFromString<EmailNotificationModel>(Messages.EmailNotification);
        }

        /// <summary>
        /// The shared helper keeps the ITemplateModel constraint, so each template accepts only its
        /// own model type.
        /// </summary>
        private ITemplate<T> CreateTemplateFromString<T>(string templateString) where T : ITemplateModel
        {
            return new DefaultTemplate<T>(templateString);
        }
    }
}
