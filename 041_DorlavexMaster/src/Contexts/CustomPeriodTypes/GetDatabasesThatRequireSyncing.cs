/*
 * Builds a map from database ID to the position of a custom period within each database's project.
 * For every database it loads the project, then finds the first custom period that matches the
 * query's type ID or name. Databases with no project or no match are left out.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Models;
using Shared.CQS;
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts.CustomPeriodTypes
{
    internal class GetDatabasesThatRequireSyncingQuery : IQuery<IDictionary<int, int>>
    {
        public Func<Models.Database, DatabaseMetadata> GetDatabaseMetadata { get; set; }
        internal string CustomPeriodName { get; set; }
        internal int CustomPeriodType { get; set; }
        internal IEnumerable<Models.Database> Databases { get; set; }
    }

    internal class GetDatabasesThatRequireSyncing : IQueryHandler<GetDatabasesThatRequireSyncingQuery, IDictionary<int, int>>
    {
        private static readonly NLog.Logger NLogger = NLog.LogManager.GetCurrentClassLogger();

        public IDictionary<int, int> Handle(GetDatabasesThatRequireSyncingQuery query)
        {
            // The map is keyed by database ID; a repeated ID keeps the value from its last
            // occurrence.
            var result = new Dictionary<int, int>();

            foreach (var database in query.Databases)
            {
                try
                {
                    var project = new GetDatabaseProject()
                        .Handle(new GetDatabaseProjectQuery
                        {
                            Database = database,
                            GetDatabaseMetadata = query.GetDatabaseMetadata
                        });

                    if (project == null)
                        continue;

                    // The value is the match's index among the project's custom periods only: with
                    // custom periods A, B and C and a name matching B, it is 1.
                    var customPeriodID = new GetCustomPeriodIDInDatabase()
                        .Handle(new GetCustomPeriodIDInDatabaseQuery
                        {
                            CustomPeriodName = query.CustomPeriodName,
                            CustomPeriodType = query.CustomPeriodType,
                            Periods = project.Periods
                        });

                    // Only a non-null index is recorded.
                    if (customPeriodID != null)
                        result[database.ID] = customPeriodID.Value;
                }
                catch(Exception ex)
                {
                    // We're iterating through all of the databases to check their modes
                    // so since we don't see this as critical enough to break the loop
                    // we log the exception and go to the next database
                    NLogger.Error(ex);
                }
            }

            // A database that throws adds nothing, and the map is empty when no database matches.
            return result;
        }
    }
}
