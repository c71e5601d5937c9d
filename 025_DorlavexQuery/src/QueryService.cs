/*
 * Entry point that holds the query services and four request handlers. The convenience constructor
 * builds the statements and budget mapping services from the master connection string and chains
 * to the main constructor. The main constructor rejects any null dependency and builds all
 * handlers from the same QueryContext and flags. Disposing the service disposes the statements and
 * budget mapping services, including ones passed in by the caller. The other services are left
 * alone.
 */
using Shared.CQS;
using Dorlavex.FS;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Dorlavex.SharedModels;
using System;
using Dorlavex.Query.CQS.GetFsTransactionCustomXmlQuery;
using Dorlavex.Query.CQS.GetCustomXmlQuery;
using Dorlavex.Query.CQS.RetrieveQueryResultQuery;
using Dorlavex.Query.CQS.RetrieveDebugResultQuery;

namespace Dorlavex.Query
{
    public class QueryService : IDisposable
    {
        public QueryService(IQueryContext queryContext, IQueryUserContext queryUserContext,
            Lazy<IAuthorisationRequestor> lazyAuthorisationRequestor, IStatementLayoutsService statementLayoutsService, IFinancialStatementService financialStatementService,
            IQueryFlags queryFlags,
            Lazy<IRestrictionsProvider> restrictionsProvider) : this(queryContext, queryUserContext,
            Dorlavex.FS.StatementsService.CreateWithMasterConnectionString(queryContext?.MasterConnectionString, lazyAuthorisationRequestor, restrictionsProvider),
            Dorlavex.FS.BudgetMappingsService.CreateWithMasterConnectionString(queryContext?.MasterConnectionString, lazyAuthorisationRequestor), statementLayoutsService,
            financialStatementService, queryFlags)
        {
        }

        public QueryService(IQueryContext queryContext, IQueryUserContext queryUserContext,
            IStatementsService statementsService, IBudgetMappingsService budgetMappingsService,
            IStatementLayoutsService statementLayoutsService,
            IFinancialStatementService financialStatementService,
            IQueryFlags queryFlags)
        {
            // Every dependency is required; a null one throws ArgumentNullException naming the
            // parameter.
            BudgetMappingsService =
                budgetMappingsService ?? throw new ArgumentNullException(nameof(budgetMappingsService));
            QueryContext = queryContext ?? throw new ArgumentNullException(nameof(queryContext));
            QueryUserContext = queryUserContext ?? throw new ArgumentNullException(nameof(queryUserContext));
            StatementLayoutsService =
                statementLayoutsService ?? throw new ArgumentNullException(nameof(statementLayoutsService));
            FinancialStatementService =
                financialStatementService ?? throw new ArgumentNullException(nameof(financialStatementService));
            QueryFlags = queryFlags ?? throw new ArgumentNullException(nameof(queryFlags));
            StatementsService = statementsService ?? throw new ArgumentNullException(nameof(statementsService));
            // The handlers are created once per service instance and reused for every request.
            GetCustomXml = new GetCustomXmlQueryHandler(
                QueryContext, queryFlags);
            GetFsTransactionCustomXml = new GetFsTransactionCustomXmlQueryHandler(
                QueryContext, queryFlags);
            RetrieveQueryResult = new RetrieveQueryResultQueryHandler(
                QueryContext,
                queryFlags);
            RetrieveDebugResult = new RetrieveDebugResultQueryHandler(
                QueryContext,
                queryFlags);
        }

        /// <summary>
        /// Leaves every member null. Only subclasses that override the virtual properties supply
        /// anything.
        /// </summary>
        internal QueryService()
        {
        }


        public virtual IQueryHandler<IQueryRequest, QueryXml> GetCustomXml { get; }

        public virtual IQueryHandler<IQueryRequest, QueryXml> GetFsTransactionCustomXml { get; }

        public virtual IQueryHandler<IQueryRequest, QueryDebugResult> RetrieveDebugResult { get; }

        public virtual IQueryHandler<IQueryRequest, QueryResult> RetrieveQueryResult { get; }

        public virtual IBudgetMappingsService BudgetMappingsService { get; }

        public virtual IStatementsService StatementsService { get; }

        public virtual IStatementLayoutsService StatementLayoutsService { get; }
        public virtual IFinancialStatementService FinancialStatementService { get; }

        public virtual IQueryFlags QueryFlags { get; }

        internal IQueryUserContext QueryUserContext { get; }

        private IQueryContext QueryContext { get; }

        /// <summary>
        /// Standard dispose pattern. SuppressFinalize skips finalization once resources are
        /// released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only managed services are released, so a call with disposing false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // The null-conditional calls allow the parameterless constructor, where these
            // properties are null. Overridden properties are disposed through their overrides.
            StatementsService?.Dispose();
            BudgetMappingsService?.Dispose();
        }
    }
}
