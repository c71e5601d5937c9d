/*
 * Mutation command that carries a statement layout model and the ID of the database that will own
 * it.
 */
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.StatementLayout
{
    public class CreateNewStatementLayoutCommand : IStatementLayoutMutationCommand
    {
        public Models.StatementLayout StatementLayout { get; set; }
        public int DatabaseID { get; set; }
    }
}
