using System.Collections.Generic;
using Dorlavex.Database.Metadata;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links
{
    using static Models.TableResult;

    /// <summary>
    /// Used for exports which should not generate any internal links.
    /// </summary>
    public class ExternalOnlyLinksGenerator : IPropertyColumnLinksGenerator
    {
        /// <summary>
        /// Delegates to the parameterless generator, which skips every link marked internal.
        /// </summary>
        public IList<Link> GetLinks(Property columnMetadata)
        {
            return new PropertyColumnLinksGenerator().GetLinks(columnMetadata);
        }
    }
}
