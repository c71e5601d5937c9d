/*
 * A query request that asks the engine to return customised query XML instead of results. Debug
 * mode is off, and its method name is "Customise".
 */
using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.CQS.GetCustomXmlQuery
{
	class GetCustomXmlQuery : QueryRequest
	{
		public GetCustomXmlQuery(IQueryUserContext queryUserContext, QueryXml inputQueryXml, int databaseID, DatabaseMetadata databaseMetadata, IStatementsService? statementService, IFinancialStatementService? financialStatementService) 
			: base(queryUserContext, inputQueryXml, databaseID, databaseMetadata, financialStatementService)
		{
			// The base constructor does not take the statements service, so it is set here after
			// construction.
			StatementsService = statementService;
		}

		public override bool IsDebug => false;

        public override string Method => "Customise";
    }
}
