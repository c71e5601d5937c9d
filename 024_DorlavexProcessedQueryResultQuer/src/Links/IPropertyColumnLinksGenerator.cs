using System.Collections.Generic;
using Dorlavex.Database.Metadata;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links
{
    using static Models.TableResult;

    /// <summary>
    /// Gives the links a property column's cells carry, from the column's metadata.
    /// </summary>
    public interface IPropertyColumnLinksGenerator
    {
        IList<Link> GetLinks(Property columnMetadata);
    }
}
