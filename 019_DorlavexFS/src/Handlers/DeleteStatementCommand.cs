/*
 * Carries the statement to delete, set once at construction, for handlers constrained to
 * IDeleteStatementCommand.
 */
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers
{
    public class DeleteStatementCommand : IDeleteStatementCommand
    {
        public DeleteStatementCommand(Statement statement)
        {
            Statement = statement;
        }

        public Statement Statement { get; set; }
    }
}
