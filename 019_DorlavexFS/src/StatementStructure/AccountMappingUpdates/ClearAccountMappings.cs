/*
 * For every row whose Mapping equals one of the deleted group names, this sets Mapping to NULL in
 * the named table, using one UPDATE on the command's connection. ExpandDbParameterListForSql takes
 * the SQL with its IN-list placeholder and the values, and returns the final SQL and parameters
 * that are then run.
 */
using Shared.CQS;
using System.Linq;
using Shared.Sql.DbParameters;

namespace Dorlavex.FS.StatementStructure.AccountMappingUpdates
{
    public class ClearAccountMappings : ICommandHandler<ClearAccountMappingsCommand>
    {
		private const string DELETED_GROUPS_PLACEHOLDER_NAME = "@deletedGroups";
        public void Handle(ClearAccountMappingsCommand command)
        {
            // An empty set of deleted groups skips the database call entirely.
            if (command.DeletedGroups.Count() > 0)
            {
                var clearSQLResponse = new ExpandDbParameterListForSql<string>().Handle(
                    new ExpandDbParameterListForSqlQuery<string>
                    {
                        InitialSql = GetClearSQL(command.TableName),
                        Values = command.DeletedGroups.ToList(),
                        PlaceholderName = DELETED_GROUPS_PLACEHOLDER_NAME
                    });
                command.SyncConnection.ExecuteSqlCommand(clearSQLResponse.Sql, clearSQLResponse.Parameters);
            }
        }

        private string GetClearSQL(string tableName)
        {
            // The table name is placed into the text exactly as given, so it must already be a
            // valid table reference.
            return "UPDATE " + tableName + " SET [Mapping] = NULL WHERE [Mapping] IN (" + DELETED_GROUPS_PLACEHOLDER_NAME + ")";
        }
    }
}
