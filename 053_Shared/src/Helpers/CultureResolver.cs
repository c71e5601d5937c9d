using Shared.Extensions;

namespace Shared.Helpers
{
    /// <summary>
    /// Picks the culture a message to a user is written in.
    /// </summary>
    public static class CultureResolver
    {
        /// <summary>
        /// The user's language when set, else the default language; either is mapped onto a culture
        /// the user interface supports (<see cref="LanguageHelper.GetImplementedCulture"/>), so the
        /// result can always be passed to CultureContext.AsCulture.
        /// </summary>
        public static string GetCulture(string language, string defaultLanguage) =>
            (string.IsNullOrWhiteSpace(language) ? defaultLanguage : language).GetImplementedCulture();
    }
}
