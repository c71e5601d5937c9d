/*
 * Runs the full query pipeline through a QueryRunner for a customise request and returns the
 * resulting custom XML instead of rows.
 */
using Dorlavex.Query.QueryProcessing;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.Query.CQS.GetCustomXmlQuery
{
	class GetCustomXmlQueryHandler : QueryEngineQueryHandler, IQueryHandler<IQueryRequest, QueryXml>
	{
		public GetCustomXmlQueryHandler(IQueryContext queryContext, IQueryFlags queryFlags) : base(queryContext, queryFlags)
		{
		}

		public QueryXml Handle(IQueryRequest query)
		{
			using (var queryRunner = new QueryRunner(QueryContext, QueryFlags))
			{
				queryRunner.Process(query);

				// The XML is read inside the using block, before the runner is disposed.
				return queryRunner.CustomXML;
			}
		}
	}
}
