/*
 * Handler that loads a statement and its detail rows by the same ID, bundling both into a
 * SourceStatementWithDetails. It uses the StatementsService carried on the query rather than one
 * of its own, so it works with whichever service the caller supplies. The statement is read first,
 * then its details.
 */
using Dorlavex.FS.Handlers.GetDetailsByStatementID;
using Dorlavex.FS.Handlers.GetStatementByID;
using Shared.CQS;

namespace Dorlavex.Controllers.API.StatementsControllerUtilities.Cloning
{
    internal class GetSourceStatementWithDetails : IQueryHandler<GetSourceStatementWithDetailsQuery, SourceStatementWithDetails>
    {
        public SourceStatementWithDetails Handle(GetSourceStatementWithDetailsQuery query)
        {
            return new SourceStatementWithDetails
            {
                Statement = query.StatementsService.GetStatementByID.Handle(
                    new GetStatementByIDQuery(query.StatementID)),

                StatementDetails = query.StatementsService.GetDetailsByStatementID.Handle(
                    new GetDetailsByStatementIDQuery(query.StatementID))
            };
        }
    }
}
