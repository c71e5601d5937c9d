/*
 * Checks that GetImplementedCulture fixes the letter case of a supported culture and falls back to
 * en-GB for a bare language, an unsupported region, another language or null.
 */
using Shared.Extensions;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class LanguageHelperTests
    {
        [Theory]
        [InlineData("en-US", "en-US")]
        [InlineData("EN-gb", "en-GB")]
        [InlineData("en", "en-GB")]
        [InlineData("en-AU", "en-GB")]
        [InlineData("fr-FR", "en-GB")]
        [InlineData(null, "en-GB")]
        public void A_requested_language_maps_to_a_culture_the_interface_has(string requested, string implemented)
        {
            Assert.Equal(implemented, LanguageHelper.GetImplementedCulture(requested));
        }
    }
}
