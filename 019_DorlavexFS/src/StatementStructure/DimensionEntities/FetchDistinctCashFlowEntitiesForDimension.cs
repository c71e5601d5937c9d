/*
 * Lists the distinct LinkField values of a dimension's entities that occur in either balance sheet
 * or profit and loss streams. The SQL comes from Queries.DimensionEntities.GetSql and runs on the
 * injected connection. No database name is passed, so the connection's current database is used.
 */
using System.Collections.Generic;
using Dorlavex.FS.Queries;
using Dorlavex.FS.StatementStructure.DimensionEntities;
using Shared.CQS;
using Shared.Sql.Connection;

namespace Dorlavex.FS.StatementStructure.DimensionEntities
{
    public class FetchDistinctCashFlowEntitiesForDimension : IEntityFetcher, IQueryHandler<EntityFetcherQuery, IEnumerable<string>>
    {
        public FetchDistinctCashFlowEntitiesForDimension(IWrappedDBConnection dbConnection)
        {
            DbConnection = dbConnection;
        }

        private IWrappedDBConnection DbConnection { get; }

        public IEnumerable<string> Handle(EntityFetcherQuery query)
        {
            return DbConnection.List<string>(Queries.DimensionEntities.GetSql(query.DatabaseMetadata, query.DimensionID, Queries.DimensionEntities.IsCashFlowStream));
        }
    }
}
