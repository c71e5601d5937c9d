/*
 * The request for a diagnostic run of a query. It has the same "XML" method as the normal result
 * request and differs only in having IsDebug set to true.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;

namespace Dorlavex.Query.CQS.RetrieveDebugResultQuery
{
    class RetrieveDebugResultQuery : QueryRequest
    {
        public RetrieveDebugResultQuery(IQueryUserContext queryUserContext, QueryXml inputQueryXml, int databaseID, DatabaseMetadata databaseMetadata, IStatementsService statementService, IFinancialStatementService financialStatementService)
            : base(queryUserContext, inputQueryXml, databaseID, databaseMetadata, financialStatementService)
        {
            StatementsService = statementService;
        }

        /// <summary>
        /// This flag is the only thing that distinguishes this request from
        /// RetrieveQueryResultQuery.
        /// </summary>
        public override bool IsDebug => true;

        public override string Method => "XML";
    }
}
