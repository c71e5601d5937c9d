/*
 * None plus six failure causes: SMTP setup, SMTP send, query, favourite or dashboard access, and
 * other.
 */
namespace Dorlavex.Models.Subscriptions
{
    public enum SubscriptionFailureType
    {
        None,
        SmtpNotConfigured,
        SmtpSendFailed,
        QueryFailed,
        UserDoesNotHaveAccessToFavourite,
        Other,
        UserDoesNotHaveAccessToDashboard,
    }
}
