/*
 * Turns a property's metadata links into table links. Internal links are resolved through
 * IInternalLinkHelper, or dropped when the generator is built without a helper. Null metadata or a
 * null link list gives an empty list, and a link whose URL comes out blank is left out.
 */
using System.Collections.Generic;
using Dorlavex.Database.Metadata;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links
{
    using static Models.TableResult;

    internal class PropertyColumnLinksGenerator : IPropertyColumnLinksGenerator
    {
        public PropertyColumnLinksGenerator(IInternalLinkHelper linkHelper)
        {
            LinkHelper = linkHelper;
            AddInternalLinks = true;
        }

        /// <summary>
        /// Without a helper, AddInternalLinks is false, so internal links are skipped before
        /// LinkHelper is ever used.
        /// </summary>
        public PropertyColumnLinksGenerator()
        {
            AddInternalLinks = false;
        }

        private bool AddInternalLinks { get; }

        private IInternalLinkHelper LinkHelper { get; }

        public IList<Link> GetLinks(Property columnMetadata)
        {
            var metadataLinks = columnMetadata?.Links?.List;
            var links = new List<Link>();
            if (metadataLinks == null)
                return links;
            foreach (var link in metadataLinks)
            {
                // Internal links keep their Name but take their URL from the helper, built from
                // link.Value; external links use Value as the URL directly.
                if (link.IsInternal && !AddInternalLinks) continue;
                var url = link.IsInternal ? LinkHelper.GetInternalLinkUrl(link.Value) : link.Value;
                if (!string.IsNullOrWhiteSpace(url))
                    links.Add(new Link { URL = url, Name = link.Name });
            }
            return links;
        }
    }
}
