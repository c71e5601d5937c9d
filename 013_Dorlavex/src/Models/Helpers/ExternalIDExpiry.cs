/*
 * Turns an expiry string into a UTC time. Null stays null, a named ApiExternalIDExpiry value is
 * converted by its extension, and anything else must match the exact timestamp format or
 * ParseExact throws.
 */
using Dorlavex.Models.API;
using System;
using System.Globalization;

namespace Dorlavex.Models.Helpers
{
    public static class ExternalIDExpiry
    {
        public static DateTime? ParseFromString(string expiryString)
        {
            if (expiryString == null)
            {
                return null;
            }

            if (Enum.TryParse<ApiExternalIDExpiry>(expiryString, out var apiExpiry))
            {
                return apiExpiry.ToDateTimeUtc();
            }

            return DateTime.ParseExact(expiryString, "yyyy-MM-dd'T'HH:mm:ssZ", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }
    }
}
