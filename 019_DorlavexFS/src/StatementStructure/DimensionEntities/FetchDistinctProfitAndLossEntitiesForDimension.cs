/*
 * Lists the distinct LinkField values of a dimension's entities that occur in profit and loss
 * streams. The SQL comes from Queries.DimensionEntities.GetSql, with IsProfitAndLossStream as the
 * stream filter, and runs on the injected connection. It reads the connection's current database,
 * since no database name is given.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Queries;
using Dorlavex.FS.StatementStructure.DimensionEntities;
using Shared.CQS;
using Shared.Sql.Connection;

namespace Dorlavex.FS.StatementStructure.DimensionEntities
{
    public class FetchDistinctProfitAndLossEntitiesForDimension : IEntityFetcher, IQueryHandler<EntityFetcherQuery, IEnumerable<string>>
    {
        public FetchDistinctProfitAndLossEntitiesForDimension(IWrappedDBConnection dbConnection)
        {
            DbConnection = dbConnection;
        }

        private IWrappedDBConnection DbConnection { get; }

        public IEnumerable<string> Handle(EntityFetcherQuery query)
        {
            return DbConnection.List<string>(Queries.DimensionEntities.GetSql(query.DatabaseMetadata, query.DimensionID, Queries.DimensionEntities.IsProfitAndLossStream));
        }
    }
}
