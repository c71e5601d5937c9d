using Dorlavex.Database.Metadata;
using Dorlavex.Query.CQS;
using Dorlavex.Query.CQS.RetrieveDebugResultQuery;
using Dorlavex.QueryModels;
using Shared.CQS;


namespace Dorlavex.Query.ExecutionHelper
{
	/// <summary>
	/// Runs a RetrieveDebugResultQuery through the QueryService's debug handler, so that Result
	/// holds the debug node tree and not the query data.
	/// </summary>
	public class QueryDebug : AbstractQueryExecution<IQueryRequest, QueryDebugResult>
    {
	    public QueryDebug(
			QueryService queryService,
			QueryXml queryXml,
			int databaseID, 
			DatabaseMetadata databaseMetadata)
			: base(queryService, queryXml, databaseID, databaseMetadata)
		{
	    }

        protected override (IQueryRequest query, IQueryHandler<IQueryRequest, QueryDebugResult> handler) GetQueryRequestAndCorrespondingHandler()
        {
            // The request is built from the user context and services held by QueryService, plus
            // this execution's XML and database.
            var request = new RetrieveDebugResultQuery(
				QueryService.QueryUserContext, QueryXml, DatabaseID, DatabaseMetadata, QueryService.StatementsService, QueryService.FinancialStatementService);
            var handler = QueryService.RetrieveDebugResult;
            
            return (request, handler);
		}
    }
}
