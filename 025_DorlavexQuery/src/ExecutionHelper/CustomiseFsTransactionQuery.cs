/*
 * Runs a GetFsTransactionCustomXmlQuery through the QueryService's transaction custom-XML handler.
 * The result is generated transaction query XML.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.CQS;
using Dorlavex.Query.CQS.GetCustomXmlQuery;
using Dorlavex.Query.CQS.GetFsTransactionCustomXmlQuery;
using Dorlavex.Query.Logging;
using Dorlavex.QueryModels;
using Shared.CQS;
using Shared.DateTimeProvider;

namespace Dorlavex.Query.ExecutionHelper
{
    public class CustomiseFsTransactionQuery : AbstractQueryExecution<IQueryRequest, QueryXml>
    {
        public CustomiseFsTransactionQuery(
            QueryService queryService,
            QueryXml queryXml,
            int databaseID,
            DatabaseMetadata databaseMetadata)
            : base(queryService, queryXml, databaseID, databaseMetadata)
        {
        }

        protected override (IQueryRequest query, IQueryHandler<IQueryRequest, QueryXml> handler) GetQueryRequestAndCorrespondingHandler()
        {
            // The request is built from the execution's query XML, database and metadata, together
            // with the user context and statement services held by QueryService.
            var query = new GetFsTransactionCustomXmlQuery(
                QueryService.QueryUserContext, QueryXml, DatabaseID, DatabaseMetadata, QueryService.StatementsService, QueryService.FinancialStatementService);
            var handler = QueryService.GetFsTransactionCustomXml;

            return (query, handler);
        }
    }
}
