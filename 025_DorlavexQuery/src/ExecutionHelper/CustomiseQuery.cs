/*
 * Runs a GetCustomXmlQuery through the QueryService's custom-XML handler, so that Result holds the
 * customised query XML.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.CQS;
using Dorlavex.Query.CQS.GetCustomXmlQuery;
using Dorlavex.Query.Logging;
using Dorlavex.QueryModels;
using Shared.CQS;
using Shared.DateTimeProvider;

namespace Dorlavex.Query.ExecutionHelper
{
	public class CustomiseQuery : AbstractQueryExecution<IQueryRequest, QueryXml>
	{
		public CustomiseQuery(
			QueryService queryService,
			QueryXml queryXml,
			int databaseID, 
			DatabaseMetadata databaseMetadata)
			: base(queryService, queryXml, databaseID, databaseMetadata)
		{
		}

		protected override (IQueryRequest query, IQueryHandler<IQueryRequest, QueryXml> handler) GetQueryRequestAndCorrespondingHandler()
		{
			// The request is built from the user context and services held by QueryService, plus
			// this execution's XML and database.
			var query = new GetCustomXmlQuery(
				QueryService.QueryUserContext, QueryXml, DatabaseID, DatabaseMetadata, QueryService.StatementsService, QueryService.FinancialStatementService);
			var handler = QueryService.GetCustomXml;

			return (query, handler);
		}
	}
}
