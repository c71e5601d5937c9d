/*
 * Checks three things about brand lookup by name. A longer alias resolves to the same brand and
 * short name as the brand's own name, and an unknown name throws KeyNotFoundException. The
 * constant provider hands out one shared brand.
 */
using System.Collections.Generic;
using Dorlavex.Branding;
using Xunit;

namespace Dorlavex.Tests.Branding
{
    public class BrandTests
    {
        [Theory]
        [InlineData("Dorlavex", "Dorlavex", "Dorlavex")]
        [InlineData("Brironix", "Brironix", "EDA")]
        [InlineData("BrironixDataAnalytics", "Brironix", "EDA")]
        public void Looks_up_a_brand_by_name(string name, string expectedName, string expectedShortName)
        {
            var brand = Brand.FromName(name);
            Assert.Equal(expectedName, brand.Name);
            Assert.Equal(expectedShortName, brand.Core.ShortName);
        }

        [Fact]
        public void Unknown_brands_are_refused() => Assert.Throws<KeyNotFoundException>(() => Brand.FromName("Other"));

        [Fact]
        public void The_constant_provider_gives_the_Brironix_brand()
        {
            IBrandProvider provider = new ConstantBrandProvider();
            Assert.Equal("Brironix", provider.GetBrand().Name);
            // Assert.Same across two separate provider instances means the brand is one shared
            // object, not one built per provider or per call.
            Assert.Same(provider.GetBrand(), new ConstantBrandProvider().GetBrand());
        }
    }
}
