/*
 * Sends the email-changed notification by opening a new DI scope for the event's subdomain from
 * the shared root container and resolving the notifier from it. The scope is disposed once the
 * call returns.
 */
using Autofac;
using Dorlavex.App_Start;
using Dorlavex.Master.Events;
using Dorlavex.UserEmails;
using Shared.EventBus;

namespace Dorlavex.EventHandlers.UserDetails
{
    public class UserEmailChangedEventHandler 
        : IEventHandler
    {
        public void Handle(IEvent theEvent) => Handle(theEvent as UserEmailChangedEvent);

        private static void Handle(UserEmailChangedEvent theEvent)
        {
            // The handler holds no injected state, so every dependency comes from this
            // per-subdomain scope.
            using (var scope = WebPipelineAndHostedBackgroundServicesSharedContainer.GetLazyExplicitScopeFactoryFromRootScope().Value.CreateNewScope(theEvent.Subdomain))
            {
                scope.Resolve<IUserDetailsEmailNotifier>().EmailEmailHasBeenChanged(theEvent.NewEmailAddress, theEvent.OldEmailAddress, theEvent.UserDisplayName, theEvent.UserLanguage);
            }
        }
    }
}
