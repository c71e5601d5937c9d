/*
 * The request for a normal, non-debug run of a query that returns result data. Its method is
 * "XML".
 */
using Dorlavex.FS;
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.CQS.RetrieveQueryResultQuery
{
	class RetrieveQueryResultQuery : QueryRequest
	{
        public RetrieveQueryResultQuery(IQueryUserContext queryUserContext, QueryXml inputQueryXml, int databaseID, DatabaseMetadata databaseMetadata, IStatementsService statementsService, IFinancialStatementService financialStatementService)
            : base(queryUserContext, inputQueryXml, databaseID, databaseMetadata, financialStatementService)
        {
            // The base constructor does not take the statements service, so it is assigned here.
            StatementsService = statementsService;
        }

		public override bool IsDebug => false;

		public override string Method => "XML";
    }
}
