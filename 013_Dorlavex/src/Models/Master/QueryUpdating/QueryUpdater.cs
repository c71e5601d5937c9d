/*
 * Runs a query through a fixed sequence of updaters and records whether the stored query should
 * get a new timestamp. A history-based update runs first, but only when the query was last
 * modified no later than the database's last build or the modification time of its latest project
 * version. The repair and structural updaters then run on every call. The flag is set by the
 * history step or by any difference between the query's text before and after.
 */
using System;
using Dorlavex.Database.Metadata;
using Dorlavex.Master;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.Master.QueryUpdating
{
    public class QueryUpdater
    {
        public QueryUpdater(MasterContext masterContext, DatabaseMetadata databaseMetadata, int databaseID)
        {
            this.MasterContext = masterContext;
            this.DatabaseMetadata = databaseMetadata;
            this.DatabaseID = databaseID;
        }


        public bool QueryUpdatedTimestampShouldBeUpdated { get; private set; }

        private int DatabaseID { get; }
        private DatabaseMetadata DatabaseMetadata { get; }
        private MasterContext MasterContext { get; }

        public void UpdateQuery(QueryXml query, DateTime queryModifiedDateTime)
        {
            // for getting diff to set QueryUpdatedTimestampShouldBeUpdated flag
            // we should keep intital string
            // because all updaters will update query param inplace
            var queryString = query.ToString();

            // Reset on each call, because one instance can process several queries and the flag
            // must describe only the current one.
            QueryUpdatedTimestampShouldBeUpdated = false;
            PerformExpensiveQueryUpdateIfRequired(query, queryModifiedDateTime);

            new QueryRepairerUpdater(DatabaseMetadata, MasterContext.CustomView, MasterContext.DefinedPeriods)
                .UpdateQuery(query, DatabaseID);
            new StructuralQueryUpdater()
                .UpdateQuery(query, DatabaseID);

            // The OR keeps a true already set by the history step even when the text ends up
            // identical.
            QueryUpdatedTimestampShouldBeUpdated |= queryString != query.ToString();
        }

        private void PerformExpensiveQueryUpdateIfRequired(QueryXml query, DateTime queryModifiedDateTime)
        {
            // Example: a query modified at 10:00 against a build at 11:00 is updated; one modified
            // at 12:00 goes on to the version check.
            if (queryModifiedDateTime <= DatabaseMetadata.LastBuilt ||
                ShouldUpdateBasedOnLatestVersionModfiedOn(queryModifiedDateTime))
            {
                QueryUpdatedTimestampShouldBeUpdated = true;
                new DatabaseHistoryQueryUpdater(MasterContext.Query)
                    .UpdateQuery(query, DatabaseID);
            }
        }

        private bool ShouldUpdateBasedOnLatestVersionModfiedOn(DateTime queryModifiedDateTime)
        {
            var latestDatabaseProjectVersionForDatabase = MasterContext.Version
                .GetLatestForDatabase(DatabaseID);

            if (latestDatabaseProjectVersionForDatabase == null)
            {
                // With no recorded version, the version check never triggers the history update.
                return false;
            }

            return queryModifiedDateTime <= latestDatabaseProjectVersionForDatabase.ModifiedOn;
        }
    }
}
