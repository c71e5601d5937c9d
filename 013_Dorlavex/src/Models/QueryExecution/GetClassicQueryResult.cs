/*
 * Runs a classic query for one user against one database and routes the work through a result
 * cache. Handle loads the database metadata, finds the user's link to that database, loads that
 * link's metadata and builds the default validation from them. It then asks the QueryResultCache
 * for a result, passing the query XML, database ID, trimmed username, cache policy and a delegate
 * that builds and processes a DatabaseQuery. The result's sorted column index is copied back into
 * the caller's query view, and the elapsed time is returned with the result.
 */
using System.Diagnostics;
using System.Linq;

using Dorlavex.Cache;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Caches;
using Dorlavex.Models.Master;
using Dorlavex.Models.QueryExecution.Validation;
using Dorlavex.Query;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;

using Shared.DateTimeProvider;

namespace Dorlavex.Models.QueryExecution
{
    public class GetClassicQueryResult : IGetClassicQueryResult
    {
        public GetClassicQueryResult(IDatabaseMetadataCache databaseMetadataCache, DorlavexMaster dorlavexMaster, QueryResultCache queryResultCache, QueryService queryService, int timeout, UserDatabaseMetadataCache userDatabaseMetadataCache)
        {
            this.DatabaseMetadataCache = databaseMetadataCache;
            this.DorlavexMaster = dorlavexMaster;
            this.QueryResultCache = queryResultCache;
            this.QueryService = queryService;
            this.Timeout = timeout;
            this.UserDatabaseMetadataCache = userDatabaseMetadataCache;
        }

        /// <summary>
        /// Takes each dependency from the AppContext caches and master services, and takes the
        /// timeout from the DorlavexMaster.
        /// </summary>
        public GetClassicQueryResult(AppContext appContext, DorlavexMaster dorlavexMaster)
        {
            this.DatabaseMetadataCache = appContext.Cache.DatabaseMetadataCache;
            this.DorlavexMaster = dorlavexMaster;
            this.QueryResultCache = appContext.Cache.QueryResultCache;
            this.QueryService = appContext.Master.Query.QueryService;
            this.Timeout = dorlavexMaster.Timeout;
            this.UserDatabaseMetadataCache = appContext.Cache.UserDatabaseMetadataCache;
        }

        IDatabaseMetadataCache DatabaseMetadataCache { get; set; }
        DorlavexMaster DorlavexMaster { get; set; }
        QueryResultCache QueryResultCache { get; set; }
        QueryService QueryService { get; set; }
        int Timeout { get; set; }
        UserDatabaseMetadataCache UserDatabaseMetadataCache { get; set; }

        /// <summary>
        /// The stopwatch starts before any metadata lookup, so Duration covers the lookups and the
        /// cache access as well as any execution.
        /// </summary>
        public GetClassicQueryResultResult Handle(GetClassicQueryResultQuery query)
        {
            var stopwatch = Stopwatch.StartNew();

            DatabaseMetadata databaseMetadata = this.DatabaseMetadataCache.GetOrGenerateValue(query.DatabaseName);
            // Single throws InvalidOperationException when the run-as user has no link to this
            // database ID or has more than one, so such a user fails here before any cache access.
            var userDatabase = this.DorlavexMaster.UserDatabases.Single(udb => udb.DatabaseID == query.DatabaseID && udb.UserID == query.RunAsUser.ID);
            var userDatabaseMetadata = this.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);

            var validation = ExecutionValidation.CreateDefault(
                databaseMetadata,
                userDatabaseMetadata,
                this.DorlavexMaster.DefinedPeriods,
                this.DorlavexMaster.SettingsJson
            );

            // Wrapping execution in a delegate defers it, so the query is built and run only if
            // the cache calls it; it captures the query, metadata and validation prepared above.
            System.Func<QueryResult> getQueryResult = () => CreateQueryAndExecute(query, databaseMetadata, validation);

            // The username is trimmed before it is passed, so "bob" and "bob " reach the cache as
            // the same value.
            QueryResult queryResult = this.QueryResultCache.GetOrGenerateValue(
                    query.QueryXml,
                    query.DatabaseID,
                    query.RunAsUser.Username.Trim(),
                    getQueryResult,
                    query.CachePolicy
            );

            // This changes the caller's QueryXml, so whoever holds it afterwards sees the sort
            // column the result was produced with, whether the result was new or came from the
            // cache.
            query.QueryXml.View.SortColumn = queryResult.SortedColumnIndex;

            stopwatch.Stop();

            return new GetClassicQueryResultResult()
            {
                Duration = stopwatch.ElapsedMilliseconds,
                QueryResult = queryResult
            };
        }

        /// <summary>
        /// Called only through the cache delegate; it processes the query with the timeout set at
        /// construction, the DoLog flag and the run-as user's ID, then returns the query's Result.
        /// </summary>
        QueryResult CreateQueryAndExecute(GetClassicQueryResultQuery query, DatabaseMetadata databaseMetadata, ExecutionValidation validation)
        {
            var dbQuery = new DatabaseQuery(this.QueryService, query.QueryXml, query.DatabaseID, databaseMetadata, validation);
            dbQuery.Process(this.Timeout, query.DoLog, runAsUserID: query.RunAsUser.ID);

            return dbQuery.Result;
        }
    }

    public class GetClassicQueryResultQuery
    {
        public CachePolicy CachePolicy { get; set; }
        public int DatabaseID { get; set; }
        public string DatabaseName { get; set; }
        public bool DoLog { get; set; }
        public QueryXml QueryXml { get; set; }
        public IAppUser RunAsUser { get; set; }
    }

    public class GetClassicQueryResultResult
    {
        public GetClassicQueryResultResult() { }
        public GetClassicQueryResultResult(long duration, QueryResult queryResult)
        {
            this.Duration = duration;
            this.QueryResult = queryResult;
        }

        public long Duration { get; set; }
        public QueryResult QueryResult { get; set; }
    }
}
