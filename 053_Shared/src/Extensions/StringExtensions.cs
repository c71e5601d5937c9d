using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Shared.Extensions
{
    public static class StringExtensions
    {
        private const string Ellipsis = "...";

        /// <summary>
        /// The values joined with the separator between them.
        /// </summary>
        public static string Join(this IEnumerable<string> values, string separator) => string.Join(separator, values);

        /// <summary>The values one after another, with nothing between.</summary>
        public static string Join(this IEnumerable<string> values) => string.Concat(values);

        /// <summary>
        /// The pieces between each occurrence of <paramref name="separator"/>, empty pieces kept:
        /// "a+X+b".Split("X") gives "a+" and "+b".
        /// </summary>
        public static string[] Split(this string text, string separator) => text.Split(new[] { separator }, StringSplitOptions.None);

        /// <summary>
        /// Cuts the text to at most <paramref name="maxLength"/> characters; with
        /// <paramref name="addEllipsis"/> a cut text ends in "..." (within the limit).
        /// </summary>
        public static string Truncate(this string text, int maxLength, bool addEllipsis = true)
        {
            if (text == null || text.Length <= maxLength) return text;
            if (maxLength <= 0) return string.Empty;
            if (!addEllipsis || maxLength <= Ellipsis.Length) return text.Substring(0, maxLength);
            return text.Substring(0, maxLength - Ellipsis.Length) + Ellipsis;
        }

        /// <summary>
        /// Parses a number written with or without thousands separators, in the invariant culture.
        /// </summary>
        public static double ToDouble(this string text)
        {
            return double.Parse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
        }

        public static bool EqualsOneOf(this string text, params string[] values) => values.Contains(text, StringComparer.Ordinal);

        public static bool CaseInsensitiveEquals(this string text, string other) => string.Equals(text, other, StringComparison.OrdinalIgnoreCase);

        public static string ReplaceInsensitive(this string text, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue)) return text;
            return Regex.Replace(text, Regex.Escape(oldValue), (newValue ?? string.Empty).Replace("$", "$$"), RegexOptions.IgnoreCase);
        }

        public static string NullIfWhiteSpace(this string text) => string.IsNullOrWhiteSpace(text) ? null : text;

        public static string WithoutInvalidFileNameChars(this string fileName)
        {
            if (fileName == null) return null;
            var invalid = Path.GetInvalidFileNameChars();
            return new string(fileName.Where(c => !invalid.Contains(c)).ToArray());
        }

        /// <summary>
        /// Ends the path with a directory separator.
        /// </summary>
        public static string AsPathWithTrailingSlash(this string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            var last = path[path.Length - 1];
            return last == Path.DirectorySeparatorChar || last == Path.AltDirectorySeparatorChar ? path : path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// A CSV field: quoted, with quotes doubled, when it holds a comma, quote or line break.
        /// </summary>
        public static string CleanField(this string field)
        {
            if (field == null) return string.Empty;
            if (field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0) return field;
            return "\"" + field.Replace("\"", "\"\"") + "\"";
        }

        public static string HtmlEncode(this string text) => WebUtility.HtmlEncode(text);

        public static string HtmlDecode(this string text) => WebUtility.HtmlDecode(text);

        public static string FormatInvariantCulture(this string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        /// <summary>
        /// The text with its leading run of upper-case letters lowered: "ID" gives "id",
        /// "CreatedByID" gives "createdByID".
        /// </summary>
        public static string LeadingUpperCharactersToLower(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            var count = 0;
            while (count < text.Length && char.IsUpper(text[count]))
                count++;

            return text.Substring(0, count).ToLowerInvariant() + text.Substring(count);
        }

        /// <summary>
        /// Every way to cut the text in two at one separator, left to right: "a_b_c" gives ("a", "b_c")
        /// then ("a_b", "c"). Text without the separator gives nothing.
        /// </summary>
        public static IEnumerable<(string, string)> PermuteSplits(this string text, char separator)
        {
            for (var index = text.IndexOf(separator); index >= 0; index = text.IndexOf(separator, index + 1))
            {
                yield return (text.Substring(0, index), text.Substring(index + 1));
            }
        }

        public static bool IsNullOrWhiteSpace(this string text) => string.IsNullOrWhiteSpace(text);

        /// <summary>
        /// Whether the name is the reserved super user's, "dorlavex", in any letter case and with
        /// surrounding spaces ignored (as the user models compare it).
        /// </summary>
        public static bool IsDorlavexUsername(this string username) => username?.Trim().ToLower() == "dorlavex";

        /// <summary>The text as an int, when it is one.</summary>
        public static CSharpFunctionalExtensions.Maybe<int> MaybeParseInt(this string text) =>
            int.TryParse(text, out var value) ? value : CSharpFunctionalExtensions.Maybe<int>.None;
    }
}
