/*
 * Removes every statement of one database that is flagged deleted. RemoveRange runs the query and
 * marks each match for deletion; the rows leave the database only when the context saves.
 */
using System.Data.Entity;
using System.Linq;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Shared.ContextHelpers;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.CleanupDeletedStatements
{
    internal class CleanupDeletedStatementsHandler :
        EntityTypeContext<Statement, EFStatement>, ICommandHandler<int>
    {
        public CleanupDeletedStatementsHandler(DbSet<EFStatement> dbSetStatement)
            : base(dbSetStatement)
        {
        }

        public void Handle(int databaseID)
        {
            EntityDBSet
                .RemoveRange(EntityDBSet.Where(statement =>
                    statement.DatabaseID == databaseID &&
                    statement.IsDeleted));
        }
    }
}
