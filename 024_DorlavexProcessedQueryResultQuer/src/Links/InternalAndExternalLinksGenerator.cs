/*
 * Gives a property column's links with internal links included. Each GetLinks call hands the
 * stored IInternalLinkHelper to a new PropertyColumnLinksGenerator.
 */
using System.Collections.Generic;
using Dorlavex.Database.Metadata;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links
{
    using static Models.TableResult;

    public class InternalAndExternalLinksGenerator : IPropertyColumnLinksGenerator
    {
        public InternalAndExternalLinksGenerator(IInternalLinkHelper linkHelper)
        {
            LinkHelper = linkHelper;
        }

        private IInternalLinkHelper LinkHelper { get; }

        public IList<Link> GetLinks(Property columnMetadata)
        {
            return new PropertyColumnLinksGenerator(LinkHelper).GetLinks(columnMetadata);
        }
    }
}
