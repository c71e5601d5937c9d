using System.Text.RegularExpressions;
using Dorlavex.Constants;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Models.Utilities
{
    /// <summary>
    /// Translates the marked parts of a text: each ~~Key~~ becomes the language resource named Key
    /// in the current UI culture, or Key itself when no resource has that name.
    /// </summary>
    public static class ValueTranslator
    {
        private static readonly Regex s_placeholder = new Regex(
            Regex.Escape(QueryEngineConstants.TranslationPlaceholder) + "(.*?)" + Regex.Escape(QueryEngineConstants.TranslationPlaceholder));

        public static string EvaluateAndTranslate(string value)
        {
            if (value == null)
            {
                return null;
            }

            return s_placeholder.Replace(value, match => Language.GetValueOrDefault(match.Groups[1].Value) ?? match.Groups[1].Value);
        }
    }
}
