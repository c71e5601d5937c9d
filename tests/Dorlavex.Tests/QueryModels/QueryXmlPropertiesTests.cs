/*
 * Checks that QueryXml.Properties replaces one dimension's property list at a time, leaves other
 * dimensions' lists alone, and can add a list for a dimension that had none.
 */
using System.Linq;
using Dorlavex.QueryModels;
using Xunit;

namespace Dorlavex.Tests.QueryModels
{
    public class QueryXmlPropertiesTests
    {
        [Fact]
        public void Setting_a_dimensions_properties_replaces_its_list_and_marks_the_code()
        {
            QueryXml query = new QueryXmlBuilder().WithDimension("Customer").WithCodeAndNameProperties("Customer").WithProperty("Region", "Manager");

            query.Properties("Customer", new[] { "Type", "Code" });
            query.Properties("Product", new[] { "Name" });

            Assert.Equal(new[] { "Type", "Code" }, query.Properties("Customer"));
            // The Code flags follow the new list in order, so only the entry named Code is marked,
            // here in second place.
            Assert.Equal(new[] { false, true }, query.View.PropertyLists.Single(p => p.Dimension == "Customer").Properties.Select(p => p.Code));
            // Region's list, set by the builder, is untouched by the Customer change.
            Assert.Equal(new[] { "Manager" }, query.Properties("Region"));
            Assert.Equal(new[] { "Name" }, query.Properties("Product"));
        }
    }
}
