/*
 * Event record for a user's email change, holding both old and new addresses.
 */
using Shared.EventBus;

namespace Dorlavex.Master.Events;

public record UserEmailChangedEvent(
    string Subdomain,
    string NewEmailAddress,
    string OldEmailAddress,
    string UserDisplayName,
    string UserLanguage
    ) : IEvent;
