/*
 * Lists a dimension's entities with their properties straight from the database, without any
 * caching. It loads the database metadata and the user's restrictions and picks the database's
 * first measure. It then opens a SQL connection and passes everything to
 * ListEntitiesForGivenDimension. For Financial databases it passes the IDs of the Profit and Loss
 * and Balance Sheet streams. Every other database type gets an empty stream list.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dorlavex.FS;
using Dorlavex.Models.Master;
using Dorlavex.Query;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.Query.ListEntities;
using Shared.Sql.Connection;
using Shared.CQS;

namespace Dorlavex.Models.QueryExecution.ListEntities
{
    public class ListEntitiesForDatabaseAndDimension : IQueryHandler<ListEntitiesForDatabaseAndDimensionQuery, IEnumerable<DatabaseEntityAndPropertiesResult>>
    {
        public ListEntitiesForDatabaseAndDimension(AppContext appContext)
        {
            AppContext = appContext;
        }

        AppContext AppContext { get; }

        public IEnumerable<DatabaseEntityAndPropertiesResult> Handle(ListEntitiesForDatabaseAndDimensionQuery query)
        {
            var userDatabase = query.UserDatabase;
            var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(userDatabase.Database.Name);
            // The user's restrictions for this database are passed through unchanged to the inner
            // handler.
            var restrictions = AppContext.Master.Restrictions.GetRestrictionForUserAndDatabase(userDatabase.UserID, userDatabase.DatabaseID);

            //Picks the first measure of the database
            var measureName = databaseMetadata.Measures.First().Name;

            IEnumerable<int> streamIds;
            // Streams are matched by name, so a Financial database that has neither stream yields
            // an empty ID set.
            switch (databaseMetadata.DatabaseType)
            {
                case "Financial":
                    // This Where/Select is deferred. It is not evaluated here, only when the inner
                    // handler enumerates StreamIds.
                    streamIds = databaseMetadata.Streams.Where(stream => stream.Name == "Profit and Loss" || stream.Name == "Balance Sheet")
                        .Select(stream => stream.ID);
                    break;
                default:
                    streamIds = new List<int>();
                    break;
            }

            // The connection is disposed as soon as Handle returns. Anything the inner handler has
            // not yet read from it by then is read after the connection closes.
            using (SqlConnection connection = new SqlConnection(AppContext.Master.Databases.GetConnectionString(userDatabase.Database.Name)))
            {
                var wrappedConnection = new WrappedSqlConnection(connection);
                var listEntitiesForGivenDimension = new ListEntitiesForGivenDimension(wrappedConnection, databaseMetadata);
                return listEntitiesForGivenDimension.Handle(new ListEntitiesForGivenDimensionQuery
                {
                    ActivityFilter = query.ActivityFilter,
                    StreamIds = streamIds,
                    DimensionName = query.Dimension,
                    MeasureName = measureName,
                    Restrictions = restrictions
                });
            }
        }
    }
}
