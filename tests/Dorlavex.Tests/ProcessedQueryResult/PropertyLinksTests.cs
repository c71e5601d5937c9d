/*
 * Tests the property-link generators against a property whose metadata holds four links. These are
 * an external URL, a favourite link the stub helper resolves, a dashboard link it does not
 * resolve, and a blank one. The external-only generator keeps just the URL, while the
 * internal-and-external one also adds resolved internal links. A LinkPopulater test fills
 * dimension placeholders in a link URL from a data row. The last test covers a property with no
 * links and a null property.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Database.Metadata;
using Dorlavex.Models;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Xunit;

namespace Dorlavex.Tests.ProcessedQueryResult
{
    /// <summary>
    /// The links a property column offers, from the property's metadata links.
    /// </summary>
    public class PropertyLinksTests
    {
        /// <summary>
        /// Resolves only "favourite:7"; every other value gives an empty string, which counts as
        /// resolving to nothing.
        /// </summary>
        private class LinkHelper : IInternalLinkHelper
        {
            public string GetInternalLinkUrl(string linkValue) => linkValue == "favourite:7" ? "/query/7" : "";
        }

        /// <summary>
        /// The link value is the text inside each Link element; "Blank" holds a single space and
        /// "Gone" is never resolved by the stub.
        /// </summary>
        private static Property Customer() => new Property
        {
            Links = Links.FromXml("<Links><Link Name=\"Map\">https://maps.example/%%Code%%</Link><Link Name=\"Sales\">favourite:7</Link>"
                + "<Link Name=\"Gone\">dashboard:9</Link><Link Name=\"Blank\"> </Link></Links>")
        };

        [Fact]
        public void External_only_links_leave_out_internal_and_blank_ones()
        {
            var links = new ExternalOnlyLinksGenerator().GetLinks(Customer());

            Assert.Equal(new[] { "Map|https://maps.example/%%Code%%" }, links.Select(l => l.Name + "|" + l.URL));
        }

        [Fact]
        public void Internal_links_are_resolved_and_dropped_when_they_resolve_to_nothing()
        {
            var links = new InternalAndExternalLinksGenerator(new LinkHelper()).GetLinks(Customer());

            // "Gone" resolves to an empty string and "Blank" is whitespace, so only Map and Sales
            // remain, in their metadata order.
            Assert.Equal(new[] { "Map|https://maps.example/%%Code%%", "Sales|/query/7" }, links.Select(l => l.Name + "|" + l.URL));
        }

        [Fact]
        public void Dimension_placeholders_are_filled_when_one_dimension_name_ends_with_another()
        {
            QueryXml queryXml = new QueryXmlBuilder().WithTransactionProperties("Name", "Code");
            var metadata = new DatabaseMetadata();
            metadata.Dimensions.Add(new Dimension { Name = "Account" });
            metadata.Dimensions.Add(new Dimension { Name = "SubAccount" });
            var table = new DataTable();
            table.Columns.Add("ID");
            // Columns are named "Property (Dimension)". "Account" is the tail of "SubAccount", so
            // the placeholders must match the whole dimension name: Retail from SubAccount's Name
            // and A1 from Account's Code.
            table.Columns.Add("Name (Account)");
            table.Columns.Add("Code (Account)");
            table.Columns.Add("Name (SubAccount)");
            table.Rows.Add("1", "Sales", "A1", "Retail");
            var result = TableResult.FromDataTable(table, new TableRequest(), "ID");
            var column = result.Columns[0];
            column.Links.Add(new TableResult.Link { Name = "Go", URL = "https://x/%%dimension|SubAccount|Name%%/%%dimension|Account|Code%%" });
            var row = new TableResult.Row();

            // Runs on a worker task with a ten-second wait, so filling that never finishes fails
            // the test instead of hanging the run.
            var populate = Task.Run(() => new LinkPopulater(_ => null, null).Populate(queryXml, column, metadata, result, null, table.Rows[0], row));

            Assert.True(populate.Wait(TimeSpan.FromSeconds(10)), "Filling the link placeholders did not finish.");
            // The filled link is stored on the row under the column's ID, "ID".
            Assert.Equal("https://x/Retail/A1", row.Links["ID"].Single().URL);
        }

        [Fact]
        public void A_property_without_links_has_none()
        {
            Assert.Empty(new ExternalOnlyLinksGenerator().GetLinks(new Property()));
            // A null property gives an empty list, the same as a property with no links.
            Assert.Empty(new ExternalOnlyLinksGenerator().GetLinks(null));
        }
    }
}
