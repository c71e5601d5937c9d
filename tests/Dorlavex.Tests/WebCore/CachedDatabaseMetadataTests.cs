/*
 * Fakes the metadata cache so it returns a four-dimension metadata set only for a database named
 * Sales. It checks that CachedDatabaseMetadata lists a parent's child dimensions from that set in
 * order and rejects a null parent.
 */
using System;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Caches;
using Dorlavex.Models.CachedMetadataReading;
using Dorlavex.Tests.Web;
using Xunit;

namespace Dorlavex.Tests.WebCore
{
    public class CachedDatabaseMetadataTests
    {
        private static CachedDatabaseMetadata Create()
        {
            var metadata = new DatabaseMetadata();
            metadata.Dimensions.Add(new Dimension { Name = "Customer" });
            metadata.Dimensions.Add(new Dimension { Name = "Region", Parent = "Customer" });
            metadata.Dimensions.Add(new Dimension { Name = "Country", Parent = "Customer" });
            // Colour has a different parent, so it must not appear among Customer's children.
            metadata.Dimensions.Add(new Dimension { Name = "Colour", Parent = "Product" });
            var cache = new Fake<IDatabaseMetadataCache>()
                .On("GetOrGenerateValue", args => (string)args[0] == "Sales" ? metadata : null);
            return new CachedDatabaseMetadata(new Dorlavex.Master.Models.Database { Name = "Sales" }, cache.Object);
        }

        [Fact]
        public void Child_dimensions_of_a_parent_are_read_from_the_cache_of_the_database()
        {
            Assert.Equal(new[] { "Region", "Country" }, Create().GetChildDimensionNamesOf("Customer"));
        }

        [Fact]
        public void A_null_parent_is_rejected_rather_than_giving_the_root_dimensions()
        {
            Assert.Throws<ArgumentNullException>(() => Create().GetChildDimensionNamesOf(null));
        }
    }
}
