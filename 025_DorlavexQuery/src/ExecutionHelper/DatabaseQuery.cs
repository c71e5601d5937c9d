/*
 * Runs a RetrieveQueryResultQuery through the QueryService's result handler, so that Result holds
 * the query data. An optional validation step is applied to the query XML first.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.CQS;
using Dorlavex.Query.CQS.RetrieveQueryResultQuery;
using Dorlavex.Query.Logging;
using Dorlavex.QueryModels;
using Shared.CQS;
using Shared.DateTimeProvider;

namespace Dorlavex.Query.ExecutionHelper
{
	public class DatabaseQuery : AbstractQueryExecution<IQueryRequest, QueryResult>
	{
		public DatabaseQuery(
			QueryService queryService,
			QueryXml queryXml,
			int databaseID, 
			DatabaseMetadata databaseMetadata,
			IValidation? validation = null)
			: base(queryService, queryXml, databaseID, databaseMetadata)
		{
			Validation = validation;
		}

		private IValidation? Validation { get; }

		/// <summary>
		/// Validation runs before the base method builds the request, so anything ApplyTo does to
		/// QueryXml is seen by the query. With no validation, this call behaves the same as the
		/// base method.
		/// </summary>
		public override void Process(int? timeout = null, bool? doLog = null, int? resultsRowLimit = null, ICurrentDateTimeProvider? currentDateTimeProvider = null, int? runAsUserID = null)
		{
			Validation?.ApplyTo(QueryXml);
			base.Process(timeout, doLog, resultsRowLimit, currentDateTimeProvider, runAsUserID);
		}

        protected override (IQueryRequest query, IQueryHandler<IQueryRequest, QueryResult> handler) GetQueryRequestAndCorrespondingHandler()
        {
            // The user context and statement services come from QueryService, and the XML and
            // database come from this execution.
            var query = new RetrieveQueryResultQuery(
				QueryService.QueryUserContext, QueryXml, DatabaseID, DatabaseMetadata, QueryService.StatementsService, QueryService.FinancialStatementService);
            var handler = QueryService.RetrieveQueryResult;
            
            return (query, handler);
		}
	}
}
