using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace Shared.Extensions
{
    /// <summary>
    /// The cultures the user interface can be shown in, and the current thread's culture. The text
    /// resources are English, so the choice is between English cultures, which differ in number and
    /// date formats; en-GB is the default.
    /// </summary>
    public static class LanguageHelper
    {
        private const string DefaultCultureName = "en-GB";

        private static readonly string[] SupportedCultureNames = { DefaultCultureName, "en-US" };

        public static string GetDefaultCulture() => DefaultCultureName;

        public static IEnumerable<CultureInfo> GetSupportedCultures() =>
            SupportedCultureNames.Select(CultureInfo.GetCultureInfo).ToList();

        /// <summary>
        /// The supported culture for a requested one: the same culture when supported (any letter case),
        /// else the first supported culture of the same language ("en" or "en-AU" give en-GB), else the
        /// default. Null, empty or unknown codes give the default.
        /// </summary>
        public static string GetImplementedCulture(this string cultureName)
        {
            if (string.IsNullOrWhiteSpace(cultureName))
                return DefaultCultureName;

            var exact = SupportedCultureNames.FirstOrDefault(name => string.Equals(name, cultureName.Trim(), StringComparison.OrdinalIgnoreCase));
            if (exact != null)
                return exact;

            var language = cultureName.Trim().Split('-', '_')[0];
            return SupportedCultureNames.FirstOrDefault(name => name.StartsWith(language + "-", StringComparison.OrdinalIgnoreCase))
                   ?? DefaultCultureName;
        }

        /// <summary>
        /// Sets both the formatting culture and the resource (UI) culture of the current thread.
        /// </summary>
        public static void SetCurrentThreadCulture(string cultureName)
        {
            var culture = CultureInfo.GetCultureInfo(cultureName);
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        /// <summary>
        /// The name of the current thread's UI culture, e.g. "en-GB".
        /// </summary>
        public static string GetCurrentCulture() => Thread.CurrentThread.CurrentUICulture.Name;
    }
}
