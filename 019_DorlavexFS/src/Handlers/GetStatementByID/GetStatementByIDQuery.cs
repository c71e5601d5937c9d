/*
 * Input for the single statement lookup; the ID is passed through the constructor and can still be
 * changed later.
 */
using System.Web;
using Shared.CQS;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.GetStatementByID
{
    public class GetStatementByIDQuery : IQuery<Models.Statement>
    {
        public GetStatementByIDQuery(int statementID)
        {
            StatementID = statementID;
        }

        public int StatementID { get; set; }

    }
}
