/*
 * Looks up the defined period for a whole query, or for a single column of it, within a given
 * database.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;
using Shared.DateTimeProvider;

namespace Dorlavex.Query
{
    public interface IDefinedPeriodRetriever
    {
        IDefinedPeriod Retrieve(QueryXml query, int databaseID);

        IDefinedPeriod RetrieveForColumn(QueryXml.Column column, int databaseID);
    }
}
