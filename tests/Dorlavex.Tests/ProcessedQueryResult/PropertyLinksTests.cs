using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links;
using Xunit;

namespace Dorlavex.Tests.ProcessedQueryResult
{
    /// <summary>
    /// The links a property column offers, from the property's metadata links.
    /// </summary>
    public class PropertyLinksTests
    {
        private class LinkHelper : IInternalLinkHelper
        {
            public string GetInternalLinkUrl(string linkValue) => linkValue == "favourite:7" ? "/query/7" : "";
        }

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

            Assert.Equal(new[] { "Map|https://maps.example/%%Code%%", "Sales|/query/7" }, links.Select(l => l.Name + "|" + l.URL));
        }

        [Fact]
        public void A_property_without_links_has_none()
        {
            Assert.Empty(new ExternalOnlyLinksGenerator().GetLinks(new Property()));
            Assert.Empty(new ExternalOnlyLinksGenerator().GetLinks(null));
        }
    }
}
