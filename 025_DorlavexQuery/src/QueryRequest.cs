/*
 * Base for query requests. It carries the user context, the input query, the database identity and
 * metadata, optional services, and execution options. The defaults are a 60-second timeout, no
 * logging, not debug, and the XML method. The acting user is resolved lazily from the user context
 * with RunAsUserID and then cached. Changing RunAsUserID drops the cache, so the next User read
 * resolves the new identity.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.Identity;
using Dorlavex.QueryModels;
using Shared.CQS;
using Shared.DateTimeProvider;

namespace Dorlavex.Query
{
    internal abstract class QueryRequest : IQueryRequest
    {
        private const bool DEFAULT_DO_LOG = false;
        private const bool DEFAULT_IS_DEBUG_REQUEST = false;
        private const int DEFAULT_TIMEOUT_SECONDS = 60;
        private int? _runAsUserID;
        private IQueryUser _user;

        protected QueryRequest(IQueryUserContext queryUserContext, QueryXml inputQueryXml, int databaseID,
            DatabaseMetadata databaseMetadata, IFinancialStatementService financialStatementService)
        {
            QueryUserContext = queryUserContext;
            InputQueryXml = inputQueryXml;
            DatabaseID = databaseID;
            DatabaseMetadata = databaseMetadata;
            FinancialStatementService = financialStatementService;
        }

        /// <summary>
        /// Virtual, so subclasses can report another method such as Methods.CUSTOMISE.
        /// </summary>
        public virtual string Method { get; } = Methods.XML;
        public int Timeout { get; set; } = DEFAULT_TIMEOUT_SECONDS;

        public IBudgetMappingsService BudgetMappingsService { get; set; }
        public ICurrentDateTimeProvider CurrentDateTimeProvider { get; set; }
        public int DatabaseID { get; }
        public DatabaseMetadata DatabaseMetadata { get; }
        public bool DoLog { get; set; } = DEFAULT_DO_LOG;
        public QueryXml InputQueryXml { get; }
        public virtual bool IsDebug { get; } = DEFAULT_IS_DEBUG_REQUEST;
        public IQueryUserContext QueryUserContext { get; }
        /// <summary>
        /// No default is set, so this starts at 0 until a caller assigns it.
        /// </summary>
        public int ResultsRowLimit { get; set; }

        public int? RunAsUserID
        {
            get => _runAsUserID;
            set
            {
                _runAsUserID = value;
                // Clears the cached user so it cannot stay out of step with the new ID.
                _user = null;
            }
        }

        public IStatementsService StatementsService { get; set; }
        public IStatementLayoutsService StatementLayoutsService { get; set; }
        public IFinancialStatementService FinancialStatementService { get; set; }

        public IQueryUser User
        {
            get
            {
                // Resolution happens on first read. A null result is not cached, so the lookup is
                // retried on every later read.
                if (_user == null)
                {
                    _user = QueryUserContext.GetRunAsUserOrDefault(RunAsUserID);
                }

                return _user;
            }
        }

        protected static class Methods
        {
            public const string CUSTOMISE = "Customise";
            public const string XML = "XML";
        }
    }
}
