/*
 * Reads Language resource texts under chosen UI cultures. A key that exists falls back to the
 * neutral text, and an unknown key gives null. Every public static text property must yield a
 * non-empty value, and branded texts must contain the brand name. All reads go through InCulture,
 * which swaps the thread's UI culture for a single read and then puts it back.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Dorlavex.Branding;
using Dorlavex.MultiLingual.LanguageResources;
using Xunit;

namespace Dorlavex.Tests.MultiLingual
{
    public class LanguageTests
    {
        /// <summary>
        /// Sets CurrentUICulture on the current thread before calling read, so the read sees that
        /// culture.
        /// </summary>
        private static T InCulture<T>(string culture, Func<T> read)
        {
            var thread = Thread.CurrentThread;
            var previous = thread.CurrentUICulture;
            thread.CurrentUICulture = CultureInfo.GetCultureInfo(culture);
            try
            {
                return read();
            }
            finally
            {
                // Restoring in finally means a read that throws still leaves the previous culture
                // in place for later tests on this thread.
                thread.CurrentUICulture = previous;
            }
        }

        // The neutral resources answer for the invariant culture, for a neutral culture, and (through
        // the parent cultures) for specific cultures that have no resources of their own.
        [Theory]
        [InlineData("")]
        [InlineData("en")]
        [InlineData("en-GB")]
        [InlineData("fr-FR")]
        public void A_present_key_falls_back_to_the_neutral_text(string culture)
        {
            Assert.Equal("A bad request was sent", InCulture(culture, () => Language.ABadRequestWasSent));
            Assert.Equal("Hi Ann", InCulture(culture, () => string.Format(Language.Hi_, "Ann")));
        }

        [Theory]
        [InlineData("")]
        [InlineData("en-GB")]
        [InlineData("fr-FR")]
        public void A_missing_key_gives_null(string culture)
        {
            // Both the raw lookup and the defaulting lookup must return null for an unknown key,
            // rather than the key or an empty string.
            Assert.Null(InCulture(culture, () => Language.GetRawValue("NoSuchKey")));
            Assert.Null(InCulture(culture, () => Language.GetValueOrDefault("NoSuchKey")));
        }

        [Fact]
        public void Every_property_finds_its_text()
        {
            // Reflects over every public static property of Language and keeps the names of those
            // whose fr-FR value is null or empty, so a failure lists them.
            var empty = typeof(Language).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => string.IsNullOrEmpty(InCulture("fr-FR", () => (string)p.GetValue(null))))
                .Select(p => p.Name)
                .ToList();

            Assert.Empty(empty);
        }

        [Fact]
        public void Branded_text_names_the_brand()
        {
            // The brand name comes from the provider, not a literal, so the check holds for
            // whatever name the provider returns.
            var brandName = new ConstantBrandProvider().GetBrand().Core.Name;

            Assert.Equal(brandName + " password reset", InCulture("en-GB", () => Language.DorlavexPasswordReset));
            // AsDictionary exposes the same texts keyed by resource name; this checks a branded
            // value reached through that path.
            Assert.Equal("Exported by " + brandName, InCulture("en-GB", () => Language.AsDictionary()["ExportedByDorlavex"]));
        }
    }
}
