/*
 * Expiry choices for an API external ID: never, one hour, one week, one month.
 */
namespace Dorlavex.Models.API
{
    public enum ApiExternalIDExpiry
    {
        Never,
        OneHour,
        OneWeek,
        OneMonth
    }
}
