/*
 * Before a source sync starts, deletes every sync log entry for the source. It also clears the
 * four LatestSync columns on every part that belongs to the source's items. Only then does it hand
 * the command on. Both statements run before the wrapped handler and are not rolled back here if
 * that handler throws.
 */
using Dorlavex.Sync.Entities;
using Shared.CQS;
using Shared.Sql.Connection;
using System.Data.SqlClient;
using System.Transactions;

namespace Dorlavex.Sync.Server.Source.SyncStart
{
    public class AncilliaryDataPurgeDecorator : ICommandHandler<SourceSyncStartCommand>
    {
        public AncilliaryDataPurgeDecorator(
            ICommandHandler<SourceSyncStartCommand> decoratee,
            ISyncSqlConnectionCache syncConnectionCache)
        {
            Decoratee = decoratee;
            SyncConnectionCache = syncConnectionCache;
        }

        private ICommandHandler<SourceSyncStartCommand> Decoratee { get; }

        private ISyncSqlConnectionCache SyncConnectionCache { get; }

        public void Handle(SourceSyncStartCommand command)
        {
            var sourceID = command.SourceID;

            PurgeLogEntries(sourceID);

            CleanUpParts(sourceID);

            Decoratee.Handle(command);
        }

        private void PurgeLogEntries(int sourceID)
        {
            SyncConnectionCache.WrappedSqlConnection.ExecuteSqlCommand(
                $"delete from [sync].[LogEntry] where [SourceID] = {sourceID}");
        }

        private void CleanUpParts(int sourceID)
        {
            // Parts are reached through their items: the item IDs are selected by SourceID inside
            // the statement, and no column on Part itself is filtered.
            var script = $@"
                BEGIN
                    UPDATE [sync].[Part]
                    SET
                        [LatestSyncNew] = null,
                        [LatestSyncPatched] = null,
                        [LatestSyncReplaced] = null,
                        [LatestSyncPatchFailed] = null
                    WHERE [ItemID] IN (SELECT [ID] FROM [sync].[Item] WHERE [SourceID] = {sourceID})
                    END
                GO";

            SyncConnectionCache.WrappedSqlConnection.ExecuteScript(script);
        }
    }
}
