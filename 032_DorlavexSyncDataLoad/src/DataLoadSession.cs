/*
 * Holds the state of one item's load: the item and its load-type config, plus persisted and temp
 * table definitions built from the same valid session columns. It also keeps progress flags that
 * the staging and loading code set through the Track methods. StartTime is taken from the injected
 * clock when the session is built, and EndTime when loading into the item table finishes. Elapsed
 * therefore measures either the finished run or the time so far.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Constants.ETL;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.DataLoad.SessionColumns;
using Dorlavex.Sync.DataLoad.Tables;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.MappingExtensions;
using Shared.Time;

namespace Dorlavex.Sync.DataLoad
{
    public class DataLoadSession
    {
        /// <summary>
        /// Counts staging calls; any value above zero makes HasStagedSomeData true.
        /// </summary>
        private int _dataStagedInTempTableCount = 0;

        internal DataLoadSession(
            IItemEntity item,
            ISessionColumnsProvider sessionColumnsProvider,
            bool incrementalByKeyIndexing,
            DataCompressionType dataCompressionType,
            IClock clock,
            Maybe<int> itemLogId = default)
        {
            this.Item = item;
            this.SessionColumnsProvider = sessionColumnsProvider;
            this.IsIncrementalByKeyIndexingInUse = incrementalByKeyIndexing;
            this.Clock = clock;
            this.ItemLogId = itemLogId;

            this.LoadTypeConfig = item.GetLoadTypeConfig();
            this.StartTime = this.Clock.UtcNow;
            this.ItemTableDef = new PersistedTable(
                item,
                incrementalByKeyIndexing,
                dataCompressionType,
                this.SessionColumnsProvider.ValidSessionColumns);
            this.TempTableDef = new TempTable(item, this.SessionColumnsProvider.ValidSessionColumns, incrementalByKeyIndexing, dataCompressionType);
        }

        public IItemEntity Item { get; }

        public IPersistedTable ItemTableDef { get; }

        public ITempTable TempTableDef { get; }

        public ILoadTypeConfig LoadTypeConfig { get; }

        public bool HasTempTableCreated { get; private set; } = false;

        public bool HasStagedSomeData => _dataStagedInTempTableCount > 0;

        public Maybe<int> ItemLogId { get; }

        /// <summary>
        /// Uses EndTime when it is set; otherwise it measures up to the clock's current time. A
        /// session started 30 seconds earlier with no end time reports 30 seconds.
        /// </summary>
        public TimeSpan Elapsed => this.EndTime.Map(endTime => endTime - this.StartTime)
            .GetValueOrDefault(() => this.Clock.UtcNow - this.StartTime);

        public DateTimeOffset StartTime { get; }

        public Maybe<DateTimeOffset> EndTime { get; private set; }

        /// <summary>
        /// Publicly settable and empty by default. A snapshot load reads it with GetValueOrThrow,
        /// so it must be set beforehand.
        /// </summary>
        public Maybe<DateTime> SnapshotMoment { get; set; }

        public IReadOnlyList<IColumnContract> SessionColumns => this.SessionColumnsProvider.ValidSessionColumns;

        public IEnumerable<InvalidColumnInfo> InvalidColumnInfo => this.SessionColumnsProvider.InvalidColumnInfo;

        public bool IsIncrementalByKeyIndexingInUse { get; }

        private ISessionColumnsProvider SessionColumnsProvider { get; }

        private IClock Clock { get; }

        public void TrackTempTableCreated()
        {
            this.HasTempTableCreated = true;
        }

        public void TrackDataStagedInTempTable()
        {
            _dataStagedInTempTableCount++;
        }

        public void TrackDataLoadedInItemTable()
        {
            // A later call overwrites the end time.
            this.EndTime = this.Clock.UtcNow;
        }
    }
}
