/*
 * Drives a load in two stages. Staging delegates to the inbound data, which writes into a temp
 * table through the shared connection cache. LoadFromStaged then builds the step sequence that
 * matches the session's load type and runs it through a DataSink. A session must have recorded
 * staged data first. Once the sink returns, the temp table is dropped; if a step throws, the drop
 * is skipped and the exception propagates.
 */
using System;
using System.Collections.Generic;
using NLog;
using Dorlavex.ETL.SyncSources;
using Dorlavex.ETL.SyncSources.Incrementals;
using Dorlavex.ETL.SyncSources.Snapshots;
using Dorlavex.Sync.DataLoad.InboundData;
using Dorlavex.Sync.DataLoad.Item;
using Shared.EventBus;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad
{
    public class DataLoadService : IDataLoadService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DataLoadService(
            ISyncSqlConnectionCache sqlConnectionCache,
            IEventBus eventBus,
            ISnapshotPeriodCalculator snapshotPeriodCalculator)
        {
            this.SqlConnectionCache = sqlConnectionCache;
            this.EventBus = eventBus;
            this.SnapshotPeriodCalculator = snapshotPeriodCalculator;
        }

        private ISyncSqlConnectionCache SqlConnectionCache { get; }

        private IEventBus EventBus { get; }

        private ISnapshotPeriodCalculator SnapshotPeriodCalculator { get; }

        public void StageInTempTable(AbstractInboundData data, ShortCircuitEvaluator shortCircuitEvaluator)
        {
            data.StageInTempTable(this.SqlConnectionCache, shortCircuitEvaluator);
        }

        public void LoadFromStaged(DataLoadSession dataLoadSession, ShortCircuitEvaluator shortCircuitEvaluator)
        {
            // The check relies on the session's counter, which only rises through
            // TrackDataStagedInTempTable. A session whose staging never called that method is
            // refused here.
            if (!dataLoadSession.HasStagedSomeData)
            {
                throw new InvalidOperationException("Cannot perform LoadFromStaged without having staged some data first.");
            }

            IEnumerable<IStep> loadSteps;

            // Each case selects a factory method on TempTableBasedLoadSteps. Every one uses the
            // same wrapped connection and the session's item and temp table definitions, and the
            // incremental cases also pass the typed config matched by the pattern.
            switch (dataLoadSession.LoadTypeConfig)
            {
                case FullLoadConfig _:

                {
                    loadSteps = TempTableBasedLoadSteps.CreateForFullLoad(
                        this.SqlConnectionCache.WrappedSqlConnection,
                        dataLoadSession.ItemTableDef,
                        dataLoadSession.TempTableDef);
                    break;
                }

                case SnapshotConfig _:
                {
                    // SnapshotMoment must be set on the session before this point, since
                    // GetValueOrThrow throws when it is empty.
                    loadSteps = TempTableBasedLoadSteps.CreateForSnapshot(
                        this.SqlConnectionCache.WrappedSqlConnection,
                        dataLoadSession.Item,
                        dataLoadSession.ItemTableDef,
                        dataLoadSession.TempTableDef,
                        dataLoadSession.SnapshotMoment.GetValueOrThrow(),
                        this.EventBus,
                        this.SnapshotPeriodCalculator);
                    break;
                }

                case IncrementalByDateConfig incrByDateConfig:
                {
                    loadSteps = TempTableBasedLoadSteps.CreateForIncrementalByDate(
                        this.SqlConnectionCache.WrappedSqlConnection,
                        dataLoadSession.Item,
                        incrByDateConfig,
                        dataLoadSession.ItemTableDef,
                        dataLoadSession.TempTableDef);
                    break;
                }

                case IncrementalByKeyOrRealTimeConfig incrByKeyConfig:
                {
                    loadSteps = TempTableBasedLoadSteps.CreateForIncrementalByKeyOrRealTime(
                        this.SqlConnectionCache.WrappedSqlConnection,
                        dataLoadSession.Item,
                        incrByKeyConfig,
                        dataLoadSession.ItemTableDef,
                        dataLoadSession.TempTableDef,
                        dataLoadSession.IsIncrementalByKeyIndexingInUse);
                    break;
                }

                default:
                {
                    // A null LoadTypeConfig also lands here, and the null-conditional access then
                    // leaves the type name in the message empty.
                    throw new InvalidOperationException($"Load type '{dataLoadSession.LoadTypeConfig?.GetType().Name}' is not implemented.");
                }
            }

            // TransferFromStaged returns normally both after the last step and when the
            // short-circuit trips, so the drop below runs in both cases.
            var dataSink = new DataSink(dataLoadSession, loadSteps);
            dataSink.TransferFromStaged(shortCircuitEvaluator);

            // Cleanup temp table after successful sync so that subsequent runs don't potentially experience bloated tempdb
            var dropTempTableStep = new DropTableStep(this.SqlConnectionCache.WrappedSqlConnection, dataLoadSession.TempTableDef);
            dropTempTableStep.Execute();
        }
    }
}
