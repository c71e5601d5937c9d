/*
 * Template for running one query. A subclass supplies a fresh request and its matching handler.
 * Process then applies the optional overrides and copies the services from QueryService onto the
 * request. It runs the handler and stores the handler's output in Result.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.CQS;
using Dorlavex.Query.CQS.GetCustomXmlQuery;
using Dorlavex.Query.CQS.GetFsTransactionCustomXmlQuery;
using Dorlavex.Query.CQS.RetrieveDebugResultQuery;
using Dorlavex.Query.CQS.RetrieveQueryResultQuery;
using Dorlavex.QueryModels;
using Shared.CQS;
using Shared.DateTimeProvider;

namespace Dorlavex.Query.ExecutionHelper
{
    public abstract class AbstractQueryExecution<TQuery, TResult>
        where TQuery : IQueryRequest, IQuery<TResult>
    {
        /// <summary>
        /// Result holds the default value until Process has completed. Each call to Process
        /// replaces it.
        /// </summary>
        public TResult Result { get; private set; }
        protected int DatabaseID { get; }
        protected DatabaseMetadata DatabaseMetadata { get; }
        protected QueryService QueryService { get; }
        protected QueryXml QueryXml { get; }

        /// <summary>
        /// This is called once per Process call, so each run gets a newly built request.
        /// </summary>
        protected abstract (TQuery query, IQueryHandler<TQuery, TResult> handler) GetQueryRequestAndCorrespondingHandler();

        protected AbstractQueryExecution(QueryService queryService, QueryXml queryXml, int databaseID, DatabaseMetadata databaseMetadata)
        {
            QueryService = queryService;
            QueryXml = queryXml;
            DatabaseID = databaseID;
            DatabaseMetadata = databaseMetadata;
        }

        public virtual void Process(
            int? timeout = null,
            bool? doLog = null,
            int? resultsRowLimit = null,
            ICurrentDateTimeProvider? currentDateTimeProvider = null,
            int? runAsUserID = null)
        {
            var (query, handler) = GetQueryRequestAndCorrespondingHandler();
            // Timeout, DoLog and ResultsRowLimit change only when an argument is supplied.
            // Otherwise the request keeps its own value.
            query.Timeout = timeout ?? query.Timeout;
            query.DoLog = doLog ?? query.DoLog;
            query.ResultsRowLimit = resultsRowLimit ?? query.ResultsRowLimit;
            // These two are assigned unconditionally, so passing null clears any value the request
            // already had.
            query.CurrentDateTimeProvider = currentDateTimeProvider;
            query.RunAsUserID = runAsUserID;
            // The services are taken from QueryService here, even though the request constructors
            // may already have set some of them.
            query.StatementsService = QueryService.StatementsService;
            query.StatementLayoutsService = QueryService.StatementLayoutsService;
            query.BudgetMappingsService = QueryService.BudgetMappingsService;
            query.FinancialStatementService = QueryService.FinancialStatementService;

            Result = handler.Handle(query);
        }
    }
}
