/*
 * Sends the password-changed notification by resolving the notifier from a new DI scope, created
 * for the event's subdomain through the shared root container. The scope is disposed after the
 * call.
 */
using Autofac;
using Dorlavex.App_Start;
using Dorlavex.Master.Events;
using Dorlavex.UserEmails;
using Shared.EventBus;

namespace Dorlavex.EventHandlers.UserDetails
{
    public class UserPasswordChangedEventHandler : IEventHandler
    {
        public void Handle(IEvent theEvent) => Handle(theEvent as UserPasswordChangedEvent);

        private static void Handle(UserPasswordChangedEvent theEvent)
        {
            using (var scope =
                WebPipelineAndHostedBackgroundServicesSharedContainer.GetLazyExplicitScopeFactoryFromRootScope()
                    .Value.CreateNewScope(theEvent.Subdomain))
            {
                // Only the current address is passed here, unlike the email-change notice, which
                // takes both the new and the old address.
                scope.Resolve<IUserDetailsEmailNotifier>().EmailPasswordHasChanged(
                    theEvent.EmailAddress,
                    theEvent.UserDisplayName,
                    theEvent.UserLanguage);
            }
        }
    }
}
