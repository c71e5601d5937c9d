/*
 * The query request for customising financial-statement transaction XML. It does not override
 * IsDebug or Method, so whatever QueryRequest defines for them applies.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.CQS.GetFsTransactionCustomXmlQuery
{
    class GetFsTransactionCustomXmlQuery : QueryRequest
    {
        public GetFsTransactionCustomXmlQuery(
            IQueryUserContext queryUserContext,
            QueryXml inputQueryXml,
            int databaseID,
            DatabaseMetadata databaseMetadata,
            IStatementsService? statementService,
            IFinancialStatementService? financialStatementService)
            : base(queryUserContext, inputQueryXml, databaseID, databaseMetadata, financialStatementService)
        {
            // The base constructor does not take the statements service, so it is set separately.
            StatementsService = statementService;
        }
    }
}
