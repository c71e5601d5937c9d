/*
 * Query object that yields a Statement, holding a clone Statement and a statement ID that can only
 * be set within this assembly.
 */
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.Controllers.API.StatementsControllerUtilities.Cloning
{
    internal class CreateNewClonedStatementQuery : IQuery<Statement>
    {
        internal Statement CloneStatement { get; set; }
        internal int StatementID { get; set; }
    }
}
