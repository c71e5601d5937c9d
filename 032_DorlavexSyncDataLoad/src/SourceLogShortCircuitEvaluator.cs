/*
 * Reports whether a source-log sync run should stop by reading that row's Status from the sync
 * schema's SourceLog table, opening and disposing a connection from the injected factory on each
 * check.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions.Connection;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad
{
    public class SourceLogShortCircuitEvaluator : ShortCircuitEvaluator
    {
        public SourceLogShortCircuitEvaluator(IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory)
        {
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
        }

        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }

        /// <summary>
        /// An empty Maybe maps to nothing and falls back to false; with ID 42 the query reads row
        /// 42, and any Status but the case-sensitive "Syncing", null included, trips.
        /// </summary>
        public override bool HasTripped(Maybe<int> maybeSourceLogID)
        {
            return maybeSourceLogID.Map(
                    sourceLogId =>
                    {
                        using (var sqlConnection = SyncSqlConnectionFactory.CreateSqlConnection())
                        {
                            return sqlConnection.SingleStringValue($"select Status from {Dorlavex.Constants.Sync.Constants.DEFAULT_SYNC_SCHEMA_ESCAPED}.[SourceLog] where ID = {sourceLogId}") != "Syncing";
                        }
                    })
                .GetValueOrDefault(false);
        }
    }
}
