/*
 * Input for GetSourceStatementWithDetails, holding the ID of the statement to read and the
 * StatementsService used to read it.
 */
using Dorlavex.FS;
using Shared.CQS;

namespace Dorlavex.Controllers.API.StatementsControllerUtilities.Cloning
{
    internal class GetSourceStatementWithDetailsQuery : IQuery<SourceStatementWithDetails>
    {
        internal int StatementID { get; set; }
        internal StatementsService StatementsService { get; set; }
    }
}
