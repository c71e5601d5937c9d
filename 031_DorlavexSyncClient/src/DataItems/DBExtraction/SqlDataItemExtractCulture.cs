/*
 * Temporarily replaces the current thread's culture with a copy whose short date pattern holds
 * both date and time and whose time patterns are empty. The captured culture is restored on
 * Dispose.
 */
using System;
using System.Globalization;
using System.Threading;

namespace Dorlavex.Sync.Client.DataItems.DBExtraction
{
    internal class SqlDataItemExtractCulture : IDisposable
    {
        private readonly CultureInfo originalCulture;

        public SqlDataItemExtractCulture()
        {
            originalCulture = CultureInfo.CurrentCulture;

            var newCulture = (CultureInfo)originalCulture.Clone();

            // DateTime's default ToString combines the short date and long time patterns, so dates
            // come out in year-month-day order with the time included.
            newCulture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd HH:mm:ss";
            newCulture.DateTimeFormat.ShortTimePattern = "";
            newCulture.DateTimeFormat.LongTimePattern = "";
            CultureInfo.CurrentCulture = newCulture;
        }

        public static SqlDataItemExtractCulture AsCurrent() => new SqlDataItemExtractCulture();

        public void Dispose() => Thread.CurrentThread.CurrentCulture = originalCulture;
    }
}
