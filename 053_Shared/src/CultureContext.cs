using System;
using System.Globalization;
using System.Threading;
using Shared.Extensions;
using Shared.Models;

namespace Shared
{
    /// <summary>
    /// Runs a block under another culture: the thread's culture and UI culture are set on creation
    /// and put back when the context is disposed.
    /// </summary>
    public sealed class CultureContext : IDisposable
    {
        /// <summary>The culture the program reads and writes values in when no user's language applies (English, British).</summary>
        public static readonly CultureInfo DorlavexStandardCulture = CultureInfo.GetCultureInfo("en-GB");

        private readonly CultureInfo originalCulture;
        private readonly CultureInfo originalUICulture;

        private CultureContext(CultureInfo culture)
        {
            originalCulture = Thread.CurrentThread.CurrentCulture;
            originalUICulture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        public static IDisposable AsCulture(CultureInfo culture) => new CultureContext(culture);

        /// <summary>The same, for a culture given by name, e.g. "en-GB".</summary>
        public static IDisposable AsCulture(string cultureName) => AsCulture(CultureInfo.GetCultureInfo(cultureName));

        /// <summary>
        /// The culture of a user's language, as the user interface supports it (see
        /// <see cref="LanguageHelper.GetImplementedCulture"/>): a blank or unsupported language gives en-GB.
        /// </summary>
        public static IDisposable ForLanguage(IHasLanguage user) => AsCulture(user.Language.GetImplementedCulture());

        public static IDisposable AsDorlavexStandardCulture() => new CultureContext(DorlavexStandardCulture);

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = originalCulture;
            Thread.CurrentThread.CurrentUICulture = originalUICulture;
        }
    }
}
