/*
 * Reports whether an item-log sync run should stop by reading that row's Status from the sync
 * schema's ItemLog table, using a fresh connection per check that is disposed once the query
 * returns.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions.Connection;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad
{
    public class ItemLogShortCircuitEvaluator : ShortCircuitEvaluator
    {
        public ItemLogShortCircuitEvaluator(IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory)
        {
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
        }

        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }
        /// <summary>
        /// No ID yields false, so a run without a log row never trips; otherwise any Status other
        /// than the exact string "Syncing", null included, returns true.
        /// </summary>
        public override bool HasTripped(Maybe<int> maybeItemLogID)
        {
            return maybeItemLogID.Map(
                itemLogId =>
                {
                    using (var sqlConnection = SyncSqlConnectionFactory.CreateSqlConnection())
                    {
                        return sqlConnection.SingleStringValue($"select Status from {Dorlavex.Constants.Sync.Constants.DEFAULT_SYNC_SCHEMA_ESCAPED}.[ItemLog] where ID = {maybeItemLogID}") != "Syncing";
                    }
                })
                .GetValueOrDefault(false);
        }
    }
}
