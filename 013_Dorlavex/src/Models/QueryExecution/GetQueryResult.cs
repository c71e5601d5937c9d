/*
 * Runs a query through the classic engine and tags the result with QueryEngine.Classic. The
 * constructor only prepares a factory and a Lazy wrapper, so the classic handler and its
 * AppContext lookups are created on the first Handle call and reused by later calls on the same
 * instance. Handle copies the nested Query fields into a GetClassicQueryResultQuery and keeps only
 * the QueryResult.
 */
using Dorlavex.Cache;
using Dorlavex.Models.Master;
using Dorlavex.Query;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;

namespace Dorlavex.Models.QueryExecution
{
    public class GetQueryResult
    {
        public GetQueryResult(AppContext appContext, DorlavexMaster dorlavexMaster)
        {
            var getClassicQueryResultFactory = new GetClassicQueryResultFactory(appContext, dorlavexMaster);
            // The factory is captured by the lambda, so it lives as long as this instance; the
            // Lazy value is created at most once.
            this.LazyGetClassicQueryResult = new System.Lazy<IGetClassicQueryResult>(() => getClassicQueryResultFactory.Create());
        }

        IGetClassicQueryResult GetClassicQueryResult => this.LazyGetClassicQueryResult.Value;
        System.Lazy<IGetClassicQueryResult> LazyGetClassicQueryResult { get; }

        public Result Handle(Query query)
        {
            // The duration measured by the classic handler is not carried into the Result.
            GetClassicQueryResultResult classicQueryInfo = RunClassicQuery(query);

            return new Result
            (
                QueryEngine.Classic,
                classicQueryInfo.QueryResult
            );
        }

        GetClassicQueryResultResult RunClassicQuery(Query query)
        {
            var result = this.GetClassicQueryResult.Handle(new GetClassicQueryResultQuery
            {
                CachePolicy = query.CachePolicy,
                DatabaseID = query.DatabaseID,
                DatabaseName = query.DatabaseName,
                DoLog = query.DoLog,
                QueryXml = query.QueryXml,
                RunAsUser = query.RunAsUser
            });
            return result;
        }

        /// <summary>
        /// Mirrors GetClassicQueryResultQuery field for field; a field added to one must be copied
        /// in RunClassicQuery to reach the other.
        /// </summary>
        public class Query
        {
            public CachePolicy CachePolicy { get; set; }
            public int DatabaseID { get; set; }
            public string DatabaseName { get; set; }
            public bool DoLog { get; set; }
            public QueryXml QueryXml { get; set; }
            public IAppUser RunAsUser { get; set; }
        }

        public class Result
        {
            public Result(QueryEngine queryEngine, QueryResult queryResult)
            {
                this.QueryEngine = queryEngine;
                this.QueryResult = queryResult;
            }

            public QueryEngine QueryEngine { get; }
            public QueryResult QueryResult { get; }
        }
    }
}
