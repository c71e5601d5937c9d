/*
 * Runs a query definition against one database through the master context's query service and
 * returns the helper's result.
 */
using Dorlavex.Query.ExecutionHelper;
using System;
using Dorlavex.Query;
using Dorlavex.QueryModels;
using Dorlavex.Database.Metadata;
using Dorlavex.Rebates.Data;

namespace Dorlavex.Rebates.Helpers
{
    public static class RunQueryHelper
    {
        public static QueryResult RunQuery(RebatesContext rebatesContext, QueryXml query, int databaseId, DatabaseMetadata metadata)
        {
            var helper = new DatabaseQuery(
                rebatesContext.Master.Query.QueryService,
                query,
                databaseId,
                metadata);

            // Allows five minutes, passed as 300 seconds, and sets int.MaxValue as the row limit
            // so the result is effectively uncapped.
            helper.Process(
                timeout: (int)Timeout.TotalSeconds,
                resultsRowLimit: int.MaxValue);

            return helper.Result;
        }

        private static TimeSpan Timeout => TimeSpan.FromMinutes(5);
    }
}
