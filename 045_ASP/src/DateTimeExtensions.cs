using System;
using System.Globalization;

namespace Dorlavex.Extensions
{
    /// <summary>
    /// The dashboard page's tag for the constants and resources scripts' addresses: the UTC day, so the browser
    /// fetches them again once a day.
    /// </summary>
    internal static class DateTimeExtensions
    {
        public static string ToDorlavexResourceTag(this DateTime dateTime)
        {
            return dateTime.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }
    }
}
