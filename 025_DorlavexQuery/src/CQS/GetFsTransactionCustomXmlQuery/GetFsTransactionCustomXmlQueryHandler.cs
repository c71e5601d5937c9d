/*
 * Builds financial-statement transaction query XML directly with a Generator, without going
 * through QueryRunner. It resolves a defined-period retriever and a clock for the requesting user,
 * then hands both to the generator.
 */
using Dorlavex.Query.Finance.QueryGeneration;
using Dorlavex.QueryModels;
using Shared.CQS;
using Shared.DateTimeProvider;

namespace Dorlavex.Query.CQS.GetFsTransactionCustomXmlQuery
{
    class GetFsTransactionCustomXmlQueryHandler : IQueryHandler<IQueryRequest, QueryXml>
    {
        private IQueryContext QueryContext { get; }
        private IQueryFlags QueryFlags { get; }

        public GetFsTransactionCustomXmlQueryHandler(IQueryContext queryContext, IQueryFlags queryFlags)
        {
            QueryContext = queryContext;
            QueryFlags = queryFlags;
        }

        public QueryXml Handle(IQueryRequest queryRequest)
        {
            IQueryUser queryUser = queryRequest.User;

            var definedPeriodRetriever = QueryContext.CreateDefinedPeriodRetriever(queryRequest.DatabaseMetadata, queryUser);
            // A clock supplied on the request takes priority. Otherwise the standard system clock
            // is wrapped so that "now" is expressed for the request's user.
            var currentDateTimeProvider = queryRequest.CurrentDateTimeProvider ?? new UserDateTimeProvider(queryRequest.User, StandardDateTimeProvider.INSTANCE);

            // The generator gets the shared context, the flags, the request itself and the two
            // helpers resolved above.
            return new Generator(
                    QueryContext,
                    QueryFlags,
                    queryRequest,
                    definedPeriodRetriever,
                    currentDateTimeProvider)
                .GenerateTransactionsQueryXml();
        }
    }
}
