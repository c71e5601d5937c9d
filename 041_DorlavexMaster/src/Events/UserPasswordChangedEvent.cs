/*
 * Event record for a user's password change, holding address, name and language.
 */
using Shared.EventBus;

namespace Dorlavex.Master.Events;

public record UserPasswordChangedEvent(
    string Subdomain,
    string EmailAddress,
    string UserDisplayName,
    string UserLanguage
    ) : IEvent;
