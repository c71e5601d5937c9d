/*
 * Builds a GetStatementDetailsForQueryHandler from the statements service's handlers. The name and
 * default-statement lookups use the service's ordered-details handlers.
 */
using Dorlavex.FS;

namespace Dorlavex.Query.Finance.QueryParsing
{
    public class GetStatementDetailsForQueryHandlerFactory
    {
        public GetStatementDetailsForQueryHandlerFactory(
            IStatementsService statementsService)
        {
            StatementsService = statementsService;
        }

        private IStatementsService StatementsService { get; }

        public GetStatementDetailsForQueryHandler GetHandler()
        {
            return new GetStatementDetailsForQueryHandler(
                StatementsService.GetDetailsByStatementID,
                StatementsService.GetOrderedDetailsByStatementNameAndDatabaseID,
                StatementsService.GetOrderedDetailsForDefaultStatementOfTypeAndDatabaseID);
        }
    }
}
