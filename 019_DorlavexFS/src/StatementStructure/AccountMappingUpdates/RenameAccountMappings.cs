/*
 * Rewrites Mapping values in the named table from each rename's old name to its new one, with one
 * parameterised UPDATE per rename.
 */
using Shared.CQS;
using System.Data.SqlClient;

namespace Dorlavex.FS.StatementStructure.AccountMappingUpdates
{
    public class RenameAccountMappings : ICommandHandler<RenameAccountMappingsCommand>
    {
        public void Handle(RenameAccountMappingsCommand command)
        {
            var renameSQL = GetRenameSQL(command.TableName);
            // The updates run in order, so chained renames compound: A to B followed by B to C
            // leaves rows that held A with C.
            foreach (var group in command.RenamedGroups)
            {
                command.SyncConnection.ExecuteSqlCommand(renameSQL, new SqlParameter("@from", group.From), new SqlParameter("@to", group.To));
            }
        }

        private string GetRenameSQL(string tableName)
        {
            return "UPDATE " + tableName + " SET [Mapping] = @to WHERE [Mapping] = @from";
        }
    }
}
