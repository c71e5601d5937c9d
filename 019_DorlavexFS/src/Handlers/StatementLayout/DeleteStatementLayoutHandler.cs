/*
 * Removes a statement layout by its ID, which marks it deleted in the context without saving.
 */
using Dorlavex.FS.Entities;
using Shared.CQS;
using System.Data.Entity;

namespace Dorlavex.FS.Handlers.StatementLayout
{
    public class DeleteStatementLayoutHandler: ICommandHandler<DeleteStatementLayoutCommand>
    {
        private readonly DbSet<EFStatementLayout> _dbStatementLayouts;

        public DeleteStatementLayoutHandler(DbSet<EFStatementLayout> dbStatementLayouts)
        {
            _dbStatementLayouts = dbStatementLayouts;
        }

        public void Handle(DeleteStatementLayoutCommand command)
        {
            // Find returns an entity the context already tracks, or else queries the database;
            // with no match it returns null.
            var matchingStatementLayout = _dbStatementLayouts.Find(command.StatementLayoutID);
            _dbStatementLayouts.Remove(matchingStatementLayout);
        }
    }
}
