/*
 * Applies group renames and then group deletions to the account mappings in one sync table, inside
 * a single transaction. The table name is built from the source and item names and bracketed under
 * the sync schema. Both steps share one wrapped SQL connection opened from the command's
 * connection string.
 */
using Dorlavex.FS.StatementStructure.AccountMappingUpdates;
using Dorlavex.Master.Contexts.Item;
using Shared.Sql.Connection;
using Shared.Transactions;
using System.Data.SqlClient;
using System.Transactions;
using Shared.CQS;

namespace Dorlavex.Controllers.API.StatementsControllerUtilities
{
    public class UpdateAccountMappingsSyncItem : ICommandHandler<UpdateSyncItemCommand>
    {
        public void Handle(UpdateSyncItemCommand command)
        {
            // The connection is created inside the scope so its work can join the ambient
            // transaction. If either step throws, Complete is never reached and disposing the
            // scope rolls everything back.
            using (var transaction = TransactionUtilities.WithDefaultTransactionScope())
            {
                using (var connection = new SqlConnection(command.SyncConnection))
                using (var syncConnection = new WrappedSqlConnection(connection))
                {
                    var itemTable = ItemUtilities.GetItemTableName(command.SourceName, command.ItemName);
                    var tableName = $"[sync].[{itemTable}]";
                    var renameAccountMappingsCommand = new RenameAccountMappingsCommand()
                    {
                        SyncConnection = syncConnection,
                        RenamedGroups = command.RenamedGroups,
                        TableName = tableName
                    };
                    // Renames run before clears, so the clear step works on mappings that have
                    // already been renamed.
                    new RenameAccountMappings().Handle(renameAccountMappingsCommand);
                    var clearAccountMappingsCommand = new ClearAccountMappingsCommand()
                    {
                        DeletedGroups = command.DeletedGroups,
                        SyncConnection = syncConnection,
                        TableName = tableName
                    };
                    new ClearAccountMappings().Handle(clearAccountMappingsCommand);
                }

                // Runs after the connection is disposed but still inside the scope, which commits
                // when the scope itself is disposed.
                transaction.Complete();
            }
        }
    }
}
