/*
 * Declares creation of one template per standard email, each typed to the model that supplies its
 * values.
 */
using Shared.Email.StandardEmails.Models;

namespace Shared.Email.StandardEmails.Templating
{
    public interface ITemplateFactory
    {
        ITemplate<WelcomeUsernameMessageModel> CreateWelcomeUsernameEmailMessageTemplate();
        ITemplate<WelcomePasswordMessageModel> CreateWelcomePasswordEmailMessageTemplate();
        ITemplate<EmailNotificationModel> CreateNotificationEmailTemplate();
    }
}
