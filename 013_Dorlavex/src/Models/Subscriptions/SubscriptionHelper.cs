/*
 * Shared helpers for subscriptions. They decide whether a subscription targets a favourite or a
 * dashboard, split descriptions into lines for the email template, and convert UTC times to the
 * subscriber's time zone.
 */
using System;
using System.Text.RegularExpressions;

namespace Dorlavex.Models.Subscriptions
{
    public static class SubscriptionHelper
    {
        /// <summary>
        /// FavouriteID is checked first, so a subscription with both IDs counts as a favourite. One
        /// with neither throws a plain Exception.
        /// </summary>
        public static SubscriptionEntityType GetSubscriptionEntityType(ISubscription subscription)
        {
            if (subscription.FavouriteID.HasValue)
            {
                return SubscriptionEntityType.Favourite;
            }

            if (subscription.DashboardID.HasValue)
            {
                return SubscriptionEntityType.Dashboard;
            }

            throw new Exception("The subscription type cannot be defined.");
        }

        /// <summary>
        /// Blank input gives null. The capturing group keeps the line breaks in the result, so
        /// "a\nb" becomes ["a", "\n", "b"].
        /// </summary>
        public static String[] SplitDescriptionString(String description) => string.IsNullOrWhiteSpace(description) ? null : Regex.Split(description, @"(\n|\r|\r\n)");

        /// <summary>
        /// ConvertTimeFromUtc throws if the DateTime's Kind is Local. The callers pass
        /// DateTime.UtcNow or a UtcDateTime value.
        /// </summary>
        public static DateTime GetDateTimeInSubscriptionUserTimeZone(
            DateTime dateTime,
            TimeZoneInfo userTimeZoneInfo) =>
            TimeZoneInfo.ConvertTimeFromUtc(dateTime, userTimeZoneInfo);

        public enum SubscriptionEntityType
        {
            Favourite,
            Dashboard
        }
    }
}
