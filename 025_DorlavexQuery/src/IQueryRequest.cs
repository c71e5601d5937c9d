using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.QueryModels;
using Shared.CQS;
using Shared.DateTimeProvider;

namespace Dorlavex.Query
{
    /// <summary>
    /// A request to run a query: the query, the target database, the user it runs as and the services a handler needs.
    /// </summary>
    public interface IQueryRequest : IQuery<QueryResult>, IQuery<QueryXml>, IQuery<QueryDebugResult>
    {
        string Method { get; }

        int Timeout { get; set; }

        IBudgetMappingsService BudgetMappingsService { get; set; }

        ICurrentDateTimeProvider CurrentDateTimeProvider { get; set; }

        int DatabaseID { get; }

        DatabaseMetadata DatabaseMetadata { get; }

        bool DoLog { get; set; }

        QueryXml InputQueryXml { get; }

        bool IsDebug { get; }

        IQueryUserContext QueryUserContext { get; }

        int ResultsRowLimit { get; set; }

        int? RunAsUserID { get; set; }

        IStatementsService StatementsService { get; set; }

        IStatementLayoutsService StatementLayoutsService { get; set; }

        IFinancialStatementService FinancialStatementService { get; set; }

        IQueryUser User { get; }
    }
}
